#!/usr/bin/env python3
"""Stand-in for a Mettler BBA balance on a serial line (MT-SICS), for Mettler.Driver.

Run behind a pseudo-terminal, which the driver opens as its serial port:
  socat PTY,link=<port>,raw,echo=0 EXEC:"python3 mettler_sim.py <control-fifo> [--lacks T,TA]"

The balance keeps the load on the pan, the tare and the key mode, and answers commands ending in
"\n" with lines ending in "\r\n": "@" (reset: streaming and key reporting off) and "I4" ->
I4 A "<serial>"; "I3" -> I3 A "<software> <firmware>"; "T" -> T S <tare> g; "TA <x> g" (preset
tare, so the net weight reaches 0 at that target) -> TA A <x> g; "K 1|2|3" -> K A (3: keys are
reported as K C <code>); "SIR" -> S S <net> g every 100 ms. Commands it does not know, or named
in --lacks, get "ES".
The operator writes lines to the control FIFO: "weight <grams>" (load on the pan), "key <code>".
"""
import os
import select
import sys

SERIAL = "B123456789"
SOFTWARE = '"2.10 10.28.0.493.142"'


class Balance:
    def __init__(self, lacks):
        self.lacks = lacks
        self.load = 0.0
        self.tare = 0.0
        self.key_mode = 1
        self.streaming = False

    def reset(self):
        self.streaming = False
        self.key_mode = 1

    def net(self):
        return "S S %10.2f g" % (self.load - self.tare)

    def answer(self, command):
        name = command.split(" ")[0]
        if name in self.lacks:
            return ["ES"]
        if command == "@":
            self.reset()
            return ['I4 A "%s"' % SERIAL]
        if command == "I4":
            return ['I4 A "%s"' % SERIAL]
        if command == "I3":
            return ["I3 A " + SOFTWARE]
        if command == "T":
            self.tare = self.load
            return ["T S %10.2f g" % self.tare]
        if name == "TA" and len(command.split()) >= 2:
            self.tare = float(command.split()[1])
            return ["TA A %10.2f g" % self.tare]
        if name == "K" and command[2:] in ("1", "2", "3"):
            self.key_mode = int(command[2:])
            return ["K A"]
        if command == "SIR":
            self.streaming = True
            return [self.net()]
        return ["ES"]

    def operate(self, line):
        words = line.split()
        if len(words) == 2 and words[0] == "weight":
            self.load = float(words[1])
        elif len(words) == 2 and words[0] == "key" and self.key_mode == 3:
            return ["K C " + words[1]]
        return []


def main():
    control = sys.argv[1]
    lacks = sys.argv[sys.argv.index("--lacks") + 1].split(",") if "--lacks" in sys.argv else []
    if not os.path.exists(control):
        os.mkfifo(control)
    # Read-write keeps the FIFO open between the operator's writes.
    control_fd = os.open(control, os.O_RDWR | os.O_NONBLOCK)
    balance = Balance(lacks)
    serial_in, control_in = b"", b""

    def send(lines):
        for line in lines:
            os.write(1, (line + "\r\n").encode())

    while True:
        ready, _, _ = select.select([0, control_fd], [], [], 0.1)
        if 0 in ready:
            try:
                data = os.read(0, 1024)
            except OSError:  # the pseudo-terminal is gone
                data = b""
            if not data:
                break
            serial_in += data
            while b"\n" in serial_in:
                command, serial_in = serial_in.split(b"\n", 1)
                command = command.decode(errors="replace").strip()
                if command:
                    send(balance.answer(command))
        if control_fd in ready:
            control_in += os.read(control_fd, 1024)
            while b"\n" in control_in:
                line, control_in = control_in.split(b"\n", 1)
                send(balance.operate(line.decode()))
        if balance.streaming:
            send([balance.net()])


if __name__ == "__main__":
    main()
