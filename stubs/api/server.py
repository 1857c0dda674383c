#!/usr/bin/env python3
"""Stand-in for the central body-camera web API that ZenbeRix.RESTService calls (the real one can't
be reached from here). Keeps in memory what it is sent and answers from that, on 127.0.0.1.

    python3 server.py PORT [FIRMWARE_FOLDER]

The newest file in FIRMWARE_FOLDER is every partner's latest firmware. Prints one line a request.
"""
import json
import os
import sys
import uuid
from datetime import datetime
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, unquote, urlsplit

PREFIX = "/api/"
partners, docks, disks, files, events = [], [], [], [], []


def firmware():
    folder = sys.argv[2] if len(sys.argv) > 2 else None
    if not folder or not os.path.isdir(folder):
        return None
    paths = [os.path.join(folder, n) for n in os.listdir(folder)]
    paths = [p for p in paths if os.path.isfile(p)]
    return max(paths, key=os.path.getmtime) if paths else None


class Handler(BaseHTTPRequestHandler):
    def send(self, status, body=b"", note=""):
        if not isinstance(body, bytes):
            body = json.dumps(body).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)
        print(f"{self.command} {self.path} -> {status} {note}", flush=True)

    def params(self, query):
        """The JSON body, and the query and form fields (RestSharp may label a form body as JSON)."""
        length = int(self.headers.get("Content-Length") or 0)
        text = self.rfile.read(length).decode() if length else ""
        fields = parse_qs(query)
        if text[:1] in ("{", "[", '"'):
            body = json.loads(text)
        else:
            body = None
            fields.update(parse_qs(text))
        return body, {k: v[0] for k, v in fields.items()}

    def create(self, items, body, label, name):
        """Stores the record under a new id and answers the id as a JSON string."""
        body["Id"] = str(uuid.uuid4())
        items.append(body)
        return self.send(200, body["Id"], f"created {label} {name} {body['Id']}")

    def route(self):
        url = urlsplit(self.path)
        if not url.path.startswith(PREFIX):
            return self.send(404, note="unknown path")
        parts = [unquote(p) for p in url.path[len(PREFIX):].split("/") if p]
        body, fields = self.params(url.query)
        found = lambda items, test: next((i for i in items if test(i)), None)

        if self.command == "GET" and parts[:2] == ["Partner", "partnerByName"] and len(parts) == 3:
            company = found(partners, lambda c: c["Name"] == parts[2])
            return self.send(200, company, f"partner {company['Id']}") if company else self.send(404, note="no partner")
        if self.command == "POST" and parts == ["Partner"]:
            return self.create(partners, body, "partner", body['Name'])
        if self.command == "POST" and parts == ["Dockstation", "GetByName"]:
            dock = found(docks, lambda d: d.get("code") == fields.get("Code") and d.get("CompanyId") == fields.get("CompanyId"))
            return self.send(200, dock, f"dock {dock['Id']}") if dock else self.send(404, note=f"no dock {fields.get('Code')}")
        if self.command == "POST" and parts == ["Dockstation"]:
            return self.create(docks, body, "dock", body.get('code'))
        if self.command == "GET" and parts == ["Disk", "DiskByName"]:
            disk = found(disks, lambda d: d.get("name") == fields.get("name") and d.get("dockstationId") == fields.get("DockId"))
            return self.send(200, disk, f"disk {disk['Id']}") if disk else self.send(404, note=f"no disk {fields.get('name')}")
        if self.command == "POST" and parts == ["Disk"]:
            return self.create(disks, body, "disk", body.get('name'))
        if self.command == "POST" and parts == ["File", "All"]:
            files.extend(body.get("fileList", []))
            return self.send(200, note=f"stored {len(body.get('fileList', []))} files")
        if self.command == "POST" and parts == ["Event", "AddEvent"]:
            events.extend(body)
            return self.send(200, note=f"stored {len(body)} events")
        if self.command == "GET" and parts[:2] == ["SmartUpdate", "GetStatusFirmwareInfo"] and len(parts) == 3:
            path = firmware()
            if not path:
                return self.send(404, note="no firmware")
            info = {"Id": str(uuid.uuid5(uuid.NAMESPACE_URL, path)), "FileName": os.path.basename(path),
                    "CreationDate": datetime.fromtimestamp(os.path.getmtime(path)).isoformat(),
                    "Length": os.path.getsize(path), "Status": 1, "CompanyId": parts[2]}
            return self.send(200, info, f"firmware {info['FileName']}")
        if self.command == "GET" and parts[:2] == ["SmartUpdate", "GetByCompanyId"] and len(parts) == 3:
            path = firmware()
            if not path:
                return self.send(404, note="no firmware")
            with open(path, "rb") as f:
                data = f.read()
            return self.send(200, data, f"sent {len(data)} bytes of {os.path.basename(path)}")
        return self.send(404, note="unknown route")

    do_GET = do_POST = do_PUT = route

    def log_message(self, *args):
        pass


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
