#!/usr/bin/env python3
"""Stand-in for a printer (a device), for the ICC profile sync of 007/008.

Serves the .icc files of a folder the way both printer kinds hand out their colour profiles:
  Dune (HTTP):  GET  /icc/version         the profile list version (text)
                GET  /icc/profiles        the profile list (JSON: [{"Name", "MediaRevision"}])
                GET  /icc/profiles/NAME   the bytes of NAME.icc
  Lion (SOAP 1.1, BasicHttpBinding): POST /PaperManagement
                GetProfileList            the profile list
                GetProfile(name)          the bytes of name.icc (base64)
A profile's name is its file name without .icc, its revision a hash of its bytes, and the list
version a hash of all names and revisions; everything is read from the folder on each request.

Usage: printer.py FOLDER [HOST [PORT]]   (default 127.0.0.2 80)
"""
import base64
import hashlib
import json
import os
import re
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import unquote
from xml.sax.saxutils import escape

FOLDER = sys.argv[1]
SOAP_NS = "http://schemas.xmlsoap.org/soap/envelope/"
SERVICE_NS = "http://tempuri.org/"
MODELS_NS = "http://schemas.datacontract.org/2004/07/IccSyncCommonModels.Models"


def profiles():
    result = []
    for file in sorted(os.listdir(FOLDER)):
        if file.lower().endswith(".icc"):
            with open(os.path.join(FOLDER, file), "rb") as f:
                revision = hashlib.sha1(f.read()).hexdigest()[:12]
            result.append({"Name": file[:-4], "MediaRevision": revision})
    return result


def profile_bytes(name):
    path = os.path.join(FOLDER, os.path.basename(name) + ".icc")
    if not os.path.isfile(path):
        return None
    with open(path, "rb") as f:
        return f.read()


def list_version():
    text = ";".join(p["Name"] + ":" + p["MediaRevision"] for p in profiles())
    return hashlib.sha1(text.encode()).hexdigest()[:12]


def soap_envelope(operation, result):
    return ('<s:Envelope xmlns:s="%s"><s:Body><%sResponse xmlns="%s">%s</%sResponse></s:Body></s:Envelope>'
            % (SOAP_NS, operation, SERVICE_NS, result, operation)).encode()


class Printer(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def reply(self, status, body, content_type):
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        path = unquote(self.path)
        if path == "/icc/version":
            self.reply(200, list_version().encode(), "text/plain")
        elif path == "/icc/profiles":
            self.reply(200, json.dumps(profiles()).encode(), "application/json")
        elif path.startswith("/icc/profiles/") and profile_bytes(path[len("/icc/profiles/"):]) is not None:
            self.reply(200, profile_bytes(path[len("/icc/profiles/"):]), "application/octet-stream")
        else:
            self.reply(404, b"not found", "text/plain")

    def do_POST(self):
        request = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("utf-8")
        action = self.headers.get("SOAPAction", "").strip('"').rsplit("/", 1)[-1]
        if self.path.rstrip("/") != "/PaperManagement":
            self.reply(404, b"not found", "text/plain")
        elif action == "GetProfileList":
            items = "".join("<a:CommonProfile><a:MediaRevision>%s</a:MediaRevision><a:Name>%s</a:Name></a:CommonProfile>"
                            % (escape(p["MediaRevision"]), escape(p["Name"])) for p in profiles())
            result = ('<GetProfileListResult xmlns:a="%s" xmlns:i="http://www.w3.org/2001/XMLSchema-instance">%s'
                      '</GetProfileListResult>' % (MODELS_NS, items))
            self.reply(200, soap_envelope(action, result), "text/xml; charset=utf-8")
        elif action == "GetProfile":
            match = re.search(r"<name[^>]*>([^<]*)</name>", request)
            data = profile_bytes(match.group(1)) if match else None
            if data is None:
                self.reply(500, soap_fault("no such profile"), "text/xml; charset=utf-8")
            else:
                result = "<GetProfileResult>%s</GetProfileResult>" % base64.b64encode(data).decode()
                self.reply(200, soap_envelope(action, result), "text/xml; charset=utf-8")
        else:
            self.reply(500, soap_fault("unknown action " + action), "text/xml; charset=utf-8")

    def log_message(self, format, *args):
        sys.stderr.write("printer: %s\n" % (format % args))


def soap_fault(message):
    return ('<s:Envelope xmlns:s="%s"><s:Body><s:Fault><faultcode>s:Client</faultcode><faultstring>%s</faultstring>'
            '</s:Fault></s:Body></s:Envelope>' % (SOAP_NS, escape(message))).encode()


if __name__ == "__main__":
    host = sys.argv[2] if len(sys.argv) > 2 else "127.0.0.2"
    port = int(sys.argv[3]) if len(sys.argv) > 3 else 80
    server = ThreadingHTTPServer((host, port), Printer)
    print("printer stand-in serving %s on %s:%d" % (FOLDER, host, port), flush=True)
    server.serve_forever()
