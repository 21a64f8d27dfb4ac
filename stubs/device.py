#!/usr/bin/env python3
"""Stand-in for the robotics board: not the real device, only enough of it for the program to run.

Opens a pseudo-terminal in place of the board's USB serial link, prints the path of its slave end,
and answers every valid nine-byte request frame ('GS' or 'SL') with an eleven-byte response frame
holding the milliseconds since start (big-endian) and the LED state. Runs until stopped."""
import os
import sys
import time
import tty

REQUEST_LENGTH = 9


def crc16(data):
    crc = 0xFFFF
    for b in data:
        crc ^= b
        for _ in range(8):
            crc = (crc >> 1) ^ 0xA001 if crc & 1 else crc >> 1
    return crc


def with_crc(frame, at):
    frame[at] = frame[at + 1] = 0
    crc = crc16(frame)
    frame[at], frame[at + 1] = crc >> 8, crc & 0xFF
    return bytes(frame)


def is_valid(window):
    if window[0] != ord('#') or window[3] != ord('$') or window[5] != ord('$') or window[8] != ord('%'):
        return False
    return with_crc(bytearray(window), 6) == bytes(window)


def main():
    master, slave = os.openpty()
    tty.setraw(slave)
    print(os.ttyname(slave), flush=True)
    start = time.monotonic()
    led = 0
    window = bytearray(REQUEST_LENGTH)
    while True:
        for b in os.read(master, 256):
            window = window[1:] + bytes([b])
            if not is_valid(window):
                continue
            if window[1:3] == b'SL':
                led = 1 if window[4] else 0
            elapsed = int((time.monotonic() - start) * 1000) & 0xFFFFFFFF
            response = bytearray(b'#') + elapsed.to_bytes(4, 'big') + bytes([ord('$'), led, ord('$'), 0, 0, ord('%')])
            os.write(master, with_crc(response, 8))


if __name__ == '__main__':
    try:
        main()
    except KeyboardInterrupt:
        sys.exit(0)
