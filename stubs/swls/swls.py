#!/usr/bin/env python3
"""Stand-in for the software-list server (swls.example and software-updates.example).

The programs ask it, over HTTPS, which software it offers
(GET /ediags/solutions/software/v4?Client=...&modelname=...) and then download the files it names.
This stand-in serves the software of one folder, laid out as FOLDER/<Identifier>/<Version>/<file>:
the list is a JSON array of compact objects {"Identifier":..,"Version":..,"FileSize":..,"HttpURL":..},
one a file, and each HttpURL (on the host name that was asked) returns that file.
The query's client and model are not used: every model gets the whole folder.

Run: python3 swls.py FOLDER   (after `bash setup.sh` as root: host names, certificate, Mono trust).
It prints "ready" once it listens; if the port is busy it retries for a minute.
"""
import json
import os
import socket
import ssl
import sys
import time
import urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

HOST_NAME = "swls.example"
CERT_DIR = "/var/lib/swls-standin"
LIST_PATH = "/ediags/solutions/software/v4"
FILES_PATH = "/files/"


class Handler(BaseHTTPRequestHandler):
    folder = "."

    def do_GET(self):
        path = urllib.parse.urlsplit(self.path).path
        if path == LIST_PATH:
            self.send(json.dumps(self.software_list(), separators=(",", ":")).encode(), "application/json")
        elif path.startswith(FILES_PATH):
            file = os.path.realpath(os.path.join(self.folder, urllib.parse.unquote(path[len(FILES_PATH):])))
            if not file.startswith(os.path.realpath(self.folder) + os.sep) or not os.path.isfile(file):
                self.send_error(404)
                return
            with open(file, "rb") as f:
                self.send(f.read(), "application/octet-stream")
        else:
            self.send_error(404)

    def software_list(self):
        entries = []
        for identifier in sorted(os.listdir(self.folder)):
            for version in sorted(os.listdir(os.path.join(self.folder, identifier))):
                for name in sorted(os.listdir(os.path.join(self.folder, identifier, version))):
                    relative = f"{identifier}/{version}/{name}"
                    entries.append({
                        "Identifier": identifier,
                        "Version": version,
                        "FileSize": os.path.getsize(os.path.join(self.folder, relative)),
                        "HttpURL": f"https://{self.headers['Host']}{FILES_PATH}{urllib.parse.quote(relative)}",
                    })
        return entries

    def send(self, body, content_type):
        self.send_response(200)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


def main():
    Handler.folder = sys.argv[1]
    address = (socket.gethostbyname(HOST_NAME), 443)
    deadline = time.monotonic() + 60
    while True:
        try:
            server = ThreadingHTTPServer(address, Handler)
            break
        except OSError:
            if time.monotonic() > deadline:
                raise
            time.sleep(0.5)
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.load_cert_chain(os.path.join(CERT_DIR, "server.crt"), os.path.join(CERT_DIR, "server.key"))
    server.socket = context.wrap_socket(server.socket, server_side=True)
    print("ready", flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
