#!/usr/bin/env python3
"""Stand-in for an AMX colour instrument on its USB serial port, for AN.Drivers.Variable.

Run behind a pty:  socat PTY,link=<port>,raw,echo=0 EXEC:"python3 amx_sim.py <state dir> [options]"
Reads one JSON request per line on stdin and answers with JSON lines on stdout, from its own state:
clock, settings, calibration, worklist, last measurement, calibration measurements, usage counts and
firmware images. Payloads are the instrument's little-endian records (compact measurement 828 bytes,
with histograms 3900, worklist item 2 + 3 x 30 chars + compact), sent Base64 in acknowledged chunks
with a CRC-16/CCITT checksum of the Base64 text. Firmware images received by "dfu" are written to
<state dir>/<image>.bin.

  --clock T       the instrument clock starts at unix time T (default: now)
  --serial SN     serial number (default AMX0012345)
  --damage-once   the second chunk of the first download goes out once with a wrong checksum
"""
import argparse
import base64
import json
import os
import struct
import sys
import time

CHUNK = 256
ERROR_CHECKSUM_FAIL = 0x0109
ERROR_WORKLIST_REQ_FAIL = 0x010D
ERROR_NO_DATA = 0x010E
ERROR_NOT_CALIBRATED = 0x0110
ERROR_CMD_NOT_FOUND = 0x0102
ERROR_JSON_MISSING_KEY = 0x0103
# DownloadCalibrationType of the calibration tiles (measure m_type 6 white, 7 green)
FIELD_WHITE, FIELD_GREEN = 4, 5


def checksum(text):
    crc = 0xFFFF
    for b in text.encode("ascii"):
        crc ^= b << 8
        for _ in range(8):
            crc = ((crc << 1) ^ 0x1021) if crc & 0x8000 else crc << 1
        crc &= 0xFFFF
    return crc


def compact(spectra, timestamp, histograms=None):
    """A measurement record; spectra is f(angle, point)."""
    head = struct.pack("<4B", 1, 1, 6, 12)
    if histograms:
        head += b"".join(struct.pack("<I255I", 255, *[1000 * i + j for j in range(255)]) for i in range(3))
    values = [spectra(a, w) for a in range(6) for w in range(31)]
    # Coarseness, DiffuseCoarseness, Glints25/45/75, BodyTemperature, BodyHumidity, PanelTemperature,
    # Graininess, SparklingArea15/45/75, SparklingGrade15/45/75, SparklingIntensity15/45/75
    extra = [3.5, 2.5, 12.0, 8.0, 4.0, 31.25, 40.5, 22.75, 1.5, 0.5, 0.25, 0.125, 2.0, 1.0, 0.5, 6.0, 5.0, 4.0]
    return head + struct.pack("<186f18fI4B", *values, *extra, timestamp, 1, 0, 0, 0)


class Instrument:
    def __init__(self, args):
        self.args = args
        self.offset = (args.clock - time.time()) if args.clock is not None else 0
        self.settings = {"wli_key1": "Label 1", "wli_key2": "Label 2", "usr_cal_limit": 480,
                         "usr_vrfy_limit": 10080, "silent": False, "no_strict": False, "scan_on_contact": False}
        self.white_cal = 0
        self.green_cal = 0
        self.worklist = []
        self.next_id = 1
        self.last = None
        self.calibrations = {}
        self.counts = {"msmt_count": 0, "cal_count": 0}
        self.device_type = 1
        self.download = None
        self.dfu = None
        self.damage = args.damage_once

    def now(self):
        return int(time.time() + self.offset)

    def cal(self):
        now = self.now()
        cal_left = self.settings["usr_cal_limit"] - (now - self.white_cal) // 60 if self.white_cal else 0
        vrfy_left = self.settings["usr_vrfy_limit"] - (now - self.green_cal) // 60 if self.green_cal else 0
        return {"cmd": "cal", "is_valid": cal_left > 0, "mfr_cal": 1600000000, "usr_cal": self.white_cal,
                "vrfy_cal": self.green_cal, "usr_cal_due": max(cal_left, 0), "usr_vrfy_due": max(vrfy_left, 0)}

    def item(self, it):
        return {"cmd": "worklist", "name": it["name"], "lbl1": it["lbl1"], "lbl2": it["lbl2"], "id": it["id"],
                "order": it["order"], "has_msmt": 1 if it["msmt"] else 0}

    def items(self):
        self.worklist.sort(key=lambda it: it["order"])
        for i, it in enumerate(self.worklist):
            it["order"] = i + 1
        return {"cmd": "worklist", "count": len(self.worklist), "items": [self.item(it) for it in self.worklist]}

    def find(self, item_id):
        return next((it for it in self.worklist if it["id"] == item_id), None)

    def item_record(self, it):
        text = b"".join((s or "").encode("ascii")[:30].ljust(30, b"\0") for s in (it["name"], it["lbl1"], it["lbl2"]))
        return struct.pack("<BB", it["id"], it["order"]) + text + (it["msmt"] or bytes(828))

    # requests ------------------------------------------------------------------------------
    def handle(self, req):
        cmd = req.get("cmd")
        handler = getattr(self, "cmd_" + str(cmd), None)
        if handler is None:
            return [error(ERROR_CMD_NOT_FOUND, "Unknown command", str(cmd))]
        return handler(req)

    def cmd_dev_info(self, req):
        return [{"cmd": "dev_info", "payload": [
            {"cmd": "ser", "serial": self.args.serial}, {"cmd": "fw_ver", "main": "06.12", "sub": "03"},
            {"cmd": "batt", "volts": 3.9, "percent": 87, "state": 1}, self.cal(),
            {"cmd": "time", "current_time": self.now()}, {"cmd": "model", "model_no": 160}, {"cmd": "lib", "version": 7}]}]

    def cmd_cal(self, req):
        return [self.cal()]

    def cmd_time(self, req):
        if "timestamp" in req:
            self.offset = req["timestamp"] - time.time()
        return [{"cmd": "time", "current_time": self.now()}]

    def cmd_settings(self, req):
        for key in self.settings:
            if key in req:
                self.settings[key] = req[key]
        return [dict(cmd="settings", **self.settings)]

    def cmd_dev_stats(self, req):
        return [dict(cmd="dev_stats", **self.counts)]

    def cmd_dev_type(self, req):
        if "type" in req:
            if not req.get("token"):
                return [error(ERROR_JSON_MISSING_KEY, "Missing token", "Setting the device type needs a token")]
            self.device_type = req["type"]
        return [{"cmd": "dev_type", "type": self.device_type}]

    def cmd_contact(self, req):
        return [{"cmd": "contact", "pins_pressed": True}]

    def cmd_diag(self, req):
        return [{"cmd": "diag", "result": "led:ok;spectro:ok;camera:ok;motor:ok"}]

    def cmd_measure(self, req):
        m_type, item_id = req.get("m_type", 0), req.get("id", 0)
        item = self.find(item_id) if m_type == 1 else None
        if m_type == 1 and item is None:
            return [error(ERROR_WORKLIST_REQ_FAIL, "Worklist", "No worklist item %s" % item_id)]
        if m_type in (0, 1) and not self.cal()["is_valid"]:
            return [error(ERROR_NOT_CALIBRATED, "Not calibrated", "Calibrate the instrument first")]
        now = self.now()
        if m_type == 6:
            self.white_cal = now
            self.calibrations[FIELD_WHITE] = compact(lambda a, w: 90.0, now)
            self.counts["cal_count"] += 1
        elif m_type == 7:
            self.green_cal = now
            self.calibrations[FIELD_GREEN] = compact(lambda a, w: 20.0 + w, now)
            self.counts["cal_count"] += 1
        else:
            n = self.counts["msmt_count"]
            self.last = lambda histo: compact(lambda a, w: 10.0 * a + w / 2 + n, now, histo)
            self.counts["msmt_count"] += 1
            if item:
                item["msmt"] = self.last(False)
        stages = [(1, "Spectral capture"), (2, "Image capture"), (3, "Processing")]
        return [{"cmd": "measure", "stage": s, "status": 1, "angle": 45, "angle_txt": "45 deg", "msg": msg,
                 "is_last": i == len(stages) - 1} for i, (s, msg) in enumerate(stages)]

    def cmd_download(self, req):
        if "ack" in req:
            return self.next_chunk(req["ack"])
        dl_type, item_id = req.get("dl_type"), req.get("id", 0)
        if dl_type == 0:
            if self.last is None:
                return [error(ERROR_NO_DATA, "No data", "No measurement")]
            records = [self.last(req.get("histo") == 1)]
        elif dl_type == 1:
            items = self.worklist if item_id == 0 else [it for it in self.worklist if it["id"] == item_id]
            if not items:
                return [error(ERROR_WORKLIST_REQ_FAIL, "Worklist", "No worklist item %s" % item_id)]
            records = [self.item_record(it) for it in sorted(items, key=lambda it: it["order"])]
        elif dl_type == 2 and item_id in self.calibrations:
            records = [self.calibrations[item_id]]
        else:
            return [error(ERROR_NO_DATA, "No data", "Nothing to download")]
        chunks = []
        for r, record in enumerate(records):
            parts = [record[i:i + CHUNK] for i in range(0, len(record), CHUNK)]
            for p, part in enumerate(parts):
                chunks.append((base64.b64encode(part).decode("ascii"), p == len(parts) - 1,
                               r == len(records) - 1 and p == len(parts) - 1))
        self.download = {"chunks": chunks, "index": 0}
        return self.send_chunk()

    def next_chunk(self, ack):
        if self.download is None:
            return []
        if ack == 1:
            self.download["index"] += 1
        if self.download["index"] >= len(self.download["chunks"]):
            self.download = None  # the closing acknowledge gets no reply
            return []
        return self.send_chunk()

    def send_chunk(self):
        payload, chunk_end, is_last = self.download["chunks"][self.download["index"]]
        crc = checksum(payload)
        if self.damage and self.download["index"] == 1:
            self.damage = False
            crc ^= 0x5A5A
        return [{"cmd": "download", "payload": payload, "checksum": crc, "chunk_end": 1 if chunk_end else 0,
                 "is_last": 1 if is_last else 0, "is_worklist_item": 0}]

    def cmd_worklist(self, req):
        if req.get("clear_all") == 1:
            self.worklist = []
            return [self.items()]
        if "names" in req:
            self.worklist = []
            for name in req["names"]:
                self.create(name, None, None)
            return [self.items()]
        if "delete" in req:
            it = self.find(req["delete"])
            if it is None:
                return [error(ERROR_WORKLIST_REQ_FAIL, "Worklist", "No worklist item %s" % req["delete"])]
            self.worklist.remove(it)
            return [self.items()]
        if "id" in req:
            it = self.find(req["id"])
            if it is None:
                return [error(ERROR_WORKLIST_REQ_FAIL, "Worklist", "No worklist item %s" % req["id"])]
            for key in ("name", "lbl1", "lbl2"):
                if key in req:
                    it[key] = req[key]
            if "order" in req:
                others = [o for o in sorted(self.worklist, key=lambda o: o["order"]) if o is not it]
                others.insert(max(req["order"] - 1, 0), it)
                for i, o in enumerate(others):
                    o["order"] = i + 1
            self.items()
            return [self.item(it)]
        if "name" in req:
            if len(self.worklist) >= 250:
                return [error(ERROR_WORKLIST_REQ_FAIL, "Worklist", "Worklist is full")]
            return [self.item(self.create(req["name"], req.get("lbl1"), req.get("lbl2")))]
        return [self.items()]

    def create(self, name, lbl1, lbl2):
        it = {"id": self.next_id, "name": name, "lbl1": lbl1 or "", "lbl2": lbl2 or "",
              "order": len(self.worklist) + 1, "msmt": None}
        self.next_id += 1
        self.worklist.append(it)
        return it

    def cmd_dfu(self, req):
        if "image" in req:
            if req["image"] not in ("main", "secondary") or not req.get("size"):
                return [error(ERROR_JSON_MISSING_KEY, "Firmware", "Unknown image or no size")]
            self.dfu = {"image": req["image"], "size": req["size"], "data": b""}
            return [{"cmd": "dfu", "ack": 1}]
        if self.dfu is None or "payload" not in req:
            return [error(ERROR_JSON_MISSING_KEY, "Firmware", "No update started")]
        if checksum(req["payload"]) != req.get("checksum"):
            return [{"cmd": "dfu", "ack": 0}]
        self.dfu["data"] += base64.b64decode(req["payload"])
        if req.get("is_last") == 1:
            dfu, self.dfu = self.dfu, None
            if len(dfu["data"]) != dfu["size"]:
                return [error(ERROR_CHECKSUM_FAIL, "Firmware", "Image size does not match")]
            with open(os.path.join(self.args.state, dfu["image"] + ".bin"), "wb") as f:
                f.write(dfu["data"])
        return [{"cmd": "dfu", "ack": 1}]


def error(code, title, message):
    return {"cmd": "error", "code": code, "title": title, "message": message}


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("state")
    parser.add_argument("--clock", type=int)
    parser.add_argument("--serial", default="AMX0012345")
    parser.add_argument("--damage-once", action="store_true")
    instrument = Instrument(parser.parse_args())
    for line in sys.stdin:
        line = line.strip()
        if not line:
            continue
        try:
            replies = instrument.handle(json.loads(line))
        except ValueError:
            replies = [error(0x0100, "Invalid JSON", line)]
        for reply in replies:
            sys.stdout.write(json.dumps(reply) + "\r\n")
            sys.stdout.flush()
            if len(replies) > 1:
                time.sleep(0.05)


if __name__ == "__main__":
    main()
