// Stand-in for Microsoft.WindowsMobile.Telephony: the program only constructs a Phone.
namespace Microsoft.WindowsMobile.Telephony
{
    public class Phone
    {
    }
}
