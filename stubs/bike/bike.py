#!/usr/bin/env python3
"""STAND-IN for the exercise bike's sensors, for trying PelneTra without a bike.

It plays, at a speed given when it starts (turns per minute, may be 0):
  1. the bike's Arduino on a serial line: a socat pty pair whose program side is linked as
     /dev/ttyUSB0; it answers a "Test" line with "SerPelneTra" and then sends
     "Counter=<turns>,Speed=<speed>" once a second;
  2. the same Arduino reached over Bluetooth: a TCP port on 127.0.0.1 that the InTheHand
     stand-in (stubs/InTheHand) connects to when PELNETRA_BT_DEVICES names it;
  3. the loop-back switch on a second pty linked as /dev/ttyUSB1: it sends back one of the
     bytes it receives once per turn.

Usage (as root, for the links in /dev):  python3 stubs/bike/bike.py --speed 20
then start PelneTra with PELNETRA_BT_DEVICES=Bike=5555 (scripts/run.sh passes it through).
"""
import argparse
import os
import select
import socket
import subprocess
import threading
import time


class Bike:
    def __init__(self, speed):
        self.speed = speed
        self.started = time.time()

    def turns(self):
        return int((time.time() - self.started) * self.speed / 60)


def arduino(bike, read_line, write):
    """The Arduino's protocol on any line-based channel: answer the probe, then report."""
    while True:
        line = read_line(None)
        if line is None:
            return
        if line.strip() != "Test":
            continue
        write("SerPelneTra\r\n")
        while True:
            write("Counter=%d,Speed=%d\r\n" % (bike.turns(), bike.speed))
            line = read_line(1.0)
            if line is None:
                return
            if line.strip() == "Test":
                write("SerPelneTra\r\n")


def line_reader(fd):
    """read_line(timeout): a line, '' when the timeout passes, None when the peer is gone."""
    buffer = bytearray()

    def read_line(timeout):
        deadline = None if timeout is None else time.time() + timeout
        while b"\n" not in buffer:
            left = None if deadline is None else max(0, deadline - time.time())
            if not select.select([fd], [], [], left)[0]:
                return ""
            try:
                data = os.read(fd, 256)
            except OSError:
                return None
            if not data:
                return None
            buffer.extend(data)
        line, _, rest = bytes(buffer).partition(b"\n")
        buffer[:] = rest
        return line.decode("ascii", "replace")
    return read_line


def pty_pair(link, far):
    """A socat pty pair: PelneTra opens `link`, the stand-in uses `far`. socat waits for the
    program to open its side and ends when the program closes it, so each opening meets a fresh
    device with nothing left over from the last one, like a real USB serial device."""
    for path in (link, far):
        if os.path.lexists(path):
            os.remove(path)
    proc = subprocess.Popen(["socat", "pty,raw,echo=0,link=" + far, "pty,raw,echo=0,wait-slave,link=" + link])
    while not (os.path.exists(link) and os.path.exists(far)):
        time.sleep(0.05)
    return proc


def serial_arduino(bike, link, far):
    while True:
        proc = pty_pair(link, far)
        fd = os.open(far, os.O_RDWR | os.O_NOCTTY)
        arduino(bike, line_reader(fd), lambda text: os.write(fd, text.encode("ascii")))
        os.close(fd)
        proc.kill()


def bluetooth_arduino(bike, port):
    server = socket.socket(socket.AF_INET, socket.SOCK_STREAM)
    server.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    server.bind(("127.0.0.1", port))
    server.listen(4)
    while True:
        conn, _ = server.accept()

        def serve(conn=conn):
            try:
                arduino(bike, line_reader(conn.fileno()), lambda text: conn.sendall(text.encode("ascii")))
            except OSError:
                pass
            conn.close()
        threading.Thread(target=serve, daemon=True).start()


def loop_back_switch(bike, link, far):
    while True:
        proc = pty_pair(link, far)
        fd = os.open(far, os.O_RDWR | os.O_NOCTTY)
        next_turn = time.time() + (60.0 / bike.speed if bike.speed > 0 else 0)
        try:
            while True:
                if not select.select([fd], [], [], 0.5)[0]:
                    continue
                data = os.read(fd, 256)
                if not data:
                    break
                if bike.speed > 0 and time.time() >= next_turn:
                    os.write(fd, data[:1])
                    next_turn = max(next_turn + 60.0 / bike.speed, time.time())
        except OSError:
            pass
        os.close(fd)
        proc.kill()


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--speed", type=int, default=20, help="turns per minute (0: standing still)")
    parser.add_argument("--serial", default="/dev/ttyUSB0", help="the Arduino's serial port")
    parser.add_argument("--loopback", default="/dev/ttyUSB1", help="the loop-back switch's serial port")
    parser.add_argument("--bt-port", type=int, default=5555, help="TCP port of the Bluetooth Arduino")
    args = parser.parse_args()

    bike = Bike(args.speed)
    threads = [
        threading.Thread(target=serial_arduino, args=(bike, args.serial, "/tmp/bike-arduino"), daemon=True),
        threading.Thread(target=bluetooth_arduino, args=(bike, args.bt_port), daemon=True),
        threading.Thread(target=loop_back_switch, args=(bike, args.loopback, "/tmp/bike-loopback"), daemon=True),
    ]
    for thread in threads:
        thread.start()
    print("bike stand-in: speed %d, serial %s, loop-back %s, Bluetooth 127.0.0.1:%d"
          % (args.speed, args.serial, args.loopback, args.bt_port), flush=True)
    while True:
        time.sleep(3600)


if __name__ == "__main__":
    main()
