#!/usr/bin/env python3
"""Stand-in for a RENNEDOR Vision scale in JSON mode (REST protocol over HTTP), for RENNEDOR.Vision.Driver.

Keeps a job queue and weighing results. Endpoints (as RENNEDORVisionScale calls them):
GET Status, GET Jobs, POST Jobs, POST DeleteJob {Id}, POST DeleteResult {Id} or [{Id}], GET Results.

  vision_scale.py [--port N] [--results v15|list] [--protocol json|xml] [--serial SN]

--results picks the firmware's result shape (v15: a bare array; list: {"Results": [...]}); --protocol xml
is a scale set to another REST protocol (every reply is XML). Prints the port it listens on (127.0.0.1),
then reads operator commands on stdin, answering each with "ok" (or "error ..."):
  weigh   the current job (head of the queue) is weighed: each component at its target weight
"""
import argparse
import datetime
import json
import sys
import threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer


class Scale:
    def __init__(self, args):
        self.args = args
        self.lock = threading.Lock()
        self.jobs = []
        self.results = []

    def status(self):
        return {"ScaleManufacturer": "Sartorius", "ScaleModel": "RENNEDOR.Vision", "ScaleSn": self.args.serial,
                "DeviceId": "vision-" + self.args.serial, "SwVers": "1.5" if self.args.results == "v15" else "2.0",
                "Queued": len(self.jobs), "Results": len(self.results),
                "CurrentJob": self.jobs[0]["Id"] if self.jobs else None}

    def weigh(self):
        if not self.jobs:
            return "error no job"
        job = self.jobs.pop(0)
        start = datetime.datetime.now(datetime.timezone.utc).replace(microsecond=0)
        components = [{"C": c.get("C"), "W": c.get("W", 0), "TPC": c.get("T", 0)}
                      for recipe in job.get("Recipe") or [] for c in recipe.get("Comp") or []]
        total = round(sum(c["W"] for c in components), 3)
        result = {"Id": job.get("Id"), "ScaleModel": "RENNEDOR.Vision", "DeviceId": "vision-" + self.args.serial,
                  "Start": start.isoformat(), "Stop": (start + datetime.timedelta(seconds=30)).isoformat(),
                  "Ignores": 0, "Interrupts": 0, "Pauses": 0, "Fact": 1.0, "Status": 1, "Comp": components,
                  "User": (job.get("User") or [{}])[0].get("Name"), "Variant": job.get("Variant")}
        if self.args.results == "v15":
            result.update({"ScaleSn": self.args.serial, "VersionWebServ": "1.5", "Code": job.get("Code"),
                           "TotalWeighed": total, "Recalc": 0})
        else:
            result.update({"ScaleSerial": self.args.serial, "Total": total, "Recalcs": 0})
        self.results.append(result)
        return "ok"


class Handler(BaseHTTPRequestHandler):
    scale = None

    def log_message(self, *args):
        pass

    def reply(self, code, body):
        if self.scale.args.protocol == "xml":
            data, mime = b"<?xml version=\"1.0\"?><Reply/>", "application/xml"
        else:
            data, mime = json.dumps(body).encode(), "application/json"
        self.send_response(code)
        self.send_header("Content-Type", mime + "; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        scale, path = self.scale, self.path.strip("/")
        with scale.lock:
            if path == "Status":
                return self.reply(200, scale.status())
            if path == "Jobs":
                return self.reply(200, scale.jobs)
            if path == "Results":
                return self.reply(200, scale.results if scale.args.results == "v15" else {"Results": scale.results})
        self.reply(404, {"Error": "unknown " + path})

    def do_POST(self):
        scale, path = self.scale, self.path.strip("/")
        try:
            body = json.loads(self.rfile.read(int(self.headers.get("Content-Length") or 0)) or b"null")
        except ValueError:
            return self.reply(400, {"Error": "body is no JSON"})
        with scale.lock:
            if path == "Jobs":
                if not isinstance(body, dict) or not body.get("Id") or any(j["Id"] == body["Id"] for j in scale.jobs):
                    return self.reply(400, {"Error": "job needs a new Id"})
                scale.jobs.append(body)
                return self.reply(200, {"Id": body["Id"]})
            if path in ("DeleteJob", "DeleteResult"):
                ids = {item.get("Id") for item in (body if isinstance(body, list) else [body])}
                kept = [x for x in (scale.jobs if path == "DeleteJob" else scale.results) if x["Id"] not in ids]
                found = len(scale.jobs if path == "DeleteJob" else scale.results) - len(kept)
                if path == "DeleteJob":
                    scale.jobs = kept
                else:
                    scale.results = kept
                return self.reply(200 if found else 404, {"Deleted": found})
        self.reply(404, {"Error": "unknown " + path})


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=0)
    parser.add_argument("--results", choices=["v15", "list"], default="list")
    parser.add_argument("--protocol", choices=["json", "xml"], default="json")
    parser.add_argument("--serial", default="0035001234")
    Handler.scale = scale = Scale(parser.parse_args())
    server = ThreadingHTTPServer(("127.0.0.1", scale.args.port), Handler)
    threading.Thread(target=server.serve_forever, daemon=True).start()
    print(server.server_address[1], flush=True)
    for line in sys.stdin:
        with scale.lock:
            answer = scale.weigh() if line.strip() == "weigh" else "error unknown command"
        print(answer, flush=True)
    server.shutdown()


if __name__ == "__main__":
    main()
