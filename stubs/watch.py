#!/usr/bin/env python3
"""Stand-in for the MBW-150 watch, a device this machine lacks.

Connects to the phone's serial-port service (127.0.0.1, port BTWATCH_PORT, default 5150),
sends its Bluetooth address (WATCH_ADDRESS, default 0012EE0A1B2C) as the link would, then
the watch's setup commands, each after the reply to the last. Then every line typed on its
input goes to the phone as a button command ending in CR, and every line the phone sends
is printed. End of input closes the connection.
"""
import os
import socket
import sys
import threading

SETUP = ['AT*SEAM="MBW-150",13', 'AT*SEAUDIO=0,0', 'AT+CIND=?', 'AT+CIND?', 'AT+CMER=3,0,0,1',
         'AT+CCWA=1', 'AT+CLIP=1', 'AT+GCLIP=1', 'AT+CSCS="UTF-8"', 'AT*SEMMIR=1', 'AT*SEVOL?',
         'ATE0', 'AT+CCLK?']


def main():
    link = socket.create_connection(('127.0.0.1', int(os.environ.get('BTWATCH_PORT', '5150'))))
    link.sendall((os.environ.get('WATCH_ADDRESS', '0012EE0A1B2C') + '\r\n').encode())
    phone = link.makefile('rb')

    def reply():
        """Prints the phone's lines up to the OK that ends its reply."""
        for raw in phone:
            line = raw.decode('latin-1').strip()
            if line:
                print(line, flush=True)
            if line == 'OK':
                return

    for command in SETUP:
        print('> ' + command, flush=True)
        link.sendall((command + '\r').encode())
        reply()

    def show():
        for raw in phone:
            line = raw.decode('latin-1').strip()
            if line:
                print(line, flush=True)
        print('(connection closed by the phone)', flush=True)

    threading.Thread(target=show, daemon=True).start()
    for typed in sys.stdin:
        if typed.strip():
            link.sendall((typed.strip() + '\r').encode())
    link.close()


if __name__ == '__main__':
    main()
