#!/usr/bin/env python3
"""Stand-in for the three web hosts ZalviVia calls, reached as an HTTP proxy (http_proxy=http://127.0.0.1:PORT);
https requests arrive through CONNECT and are answered with TLS, as api.dranono.com (the update server, which
answers only over TLS):

  http://www.msftncsi.com/ncsi.txt                        "Microsoft NCSI" (internet check)
  https://api.dranono.com/signage/?type=version           {"UpdateVersion": newest folder in RELEASES}
  https://api.dranono.com/signage/?type=program&folder=V[&Updatefolder=D]
                                                          [{"Updateprogram": url, "Type": "file"|"directory"}, ...]
  https://api.dranono.com/releases/V/...                  the files of RELEASES/V
  http://api.signage-server.example/signage/?type=contents&ykiho=Y&filename=F
                                                          {"ContentsUrl": url} when CONTENT/F exists, else {}
  http://api.signage-server.example/contents/F            the file CONTENT/F

Usage: webserver.py PORT RELEASES CONTENT TLS
TLS is a folder: the update server's self-signed certificate is made there (cert.pem, key.pem) when missing, and
added to a Mono trust store in TLS/.mono, so that a program run with XDG_CONFIG_HOME=TLS trusts it.
"""
import json
import os
import socketserver
import ssl
import subprocess
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, quote, unquote, urlsplit

PORT, RELEASES, CONTENT, TLS = int(sys.argv[1]), sys.argv[2], sys.argv[3], sys.argv[4]
UPDATE_HOST, CONTENT_HOST = "api.dranono.com", "api.signage-server.example"
CERT, KEY = os.path.join(TLS, "cert.pem"), os.path.join(TLS, "key.pem")
if not os.path.exists(CERT):
    os.makedirs(TLS, exist_ok=True)
    subprocess.run(["openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-days", "3650", "-keyout", KEY, "-out", CERT,
                    "-subj", "/CN=" + UPDATE_HOST, "-addext", "subjectAltName=DNS:" + UPDATE_HOST], check=True, capture_output=True)
    subprocess.run(["cert-sync", "--quiet", "--user", CERT], check=True, capture_output=True, env=dict(os.environ, XDG_CONFIG_HOME=TLS))
CONTEXT = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
CONTEXT.load_cert_chain(CERT, KEY)


def version_key(name):
    return [int(p) if p.isdigit() else 0 for p in name.split(".")]


def inside(root, relative):
    path = os.path.realpath(os.path.join(root, relative))
    return path if path.startswith(os.path.realpath(root) + os.sep) else None


class Handler(BaseHTTPRequestHandler):
    def do_CONNECT(self):
        self.send_response(200)
        self.end_headers()
        self.connection = self.request = CONTEXT.wrap_socket(self.connection, server_side=True)
        self.rfile, self.wfile = self.connection.makefile("rb"), socketserver._SocketWriter(self.connection)
        self.close_connection = False

    def do_GET(self):
        url = urlsplit(self.path)
        host, path, query = url.hostname or self.headers.get("Host", "").split(":")[0], unquote(url.path), parse_qs(url.query)
        arg = lambda key: query.get(key, [""])[0]
        if host == UPDATE_HOST and not isinstance(self.connection, ssl.SSLSocket):
            return self.send_error(403, "https only")
        if host == "www.msftncsi.com" and path == "/ncsi.txt":
            return self.send(b"Microsoft NCSI", "text/plain")
        if host == UPDATE_HOST and path.rstrip("/") == "/signage" and arg("type") == "version":
            versions = sorted((d for d in os.listdir(RELEASES) if os.path.isdir(os.path.join(RELEASES, d))), key=version_key)
            return self.json({"UpdateVersion": versions[-1]} if versions else {})
        if host == UPDATE_HOST and path.rstrip("/") == "/signage" and arg("type") == "program":
            folder = inside(RELEASES, os.path.join(arg("folder"), arg("Updatefolder")))
            if not folder or not os.path.isdir(folder):
                return self.send_error(404)
            base = "https://%s/releases/%s/" % (UPDATE_HOST, quote(os.path.relpath(folder, RELEASES)))
            return self.json([{"Updateprogram": base + quote(name),
                               "Type": "directory" if os.path.isdir(os.path.join(folder, name)) else "file"}
                              for name in sorted(os.listdir(folder))])
        if host == UPDATE_HOST and path.startswith("/releases/"):
            return self.file(inside(RELEASES, path[len("/releases/"):]))
        if host == CONTENT_HOST and path.rstrip("/") == "/signage" and arg("type") == "contents":
            found = inside(CONTENT, arg("filename"))
            return self.json({"ContentsUrl": "http://%s/contents/%s" % (CONTENT_HOST, quote(arg("filename")))}
                             if found and os.path.isfile(found) else {})
        if host == CONTENT_HOST and path.startswith("/contents/"):
            return self.file(inside(CONTENT, path[len("/contents/"):]))
        self.send_error(404)

    def file(self, path):
        if not path or not os.path.isfile(path):
            return self.send_error(404)
        with open(path, "rb") as f:
            self.send(f.read(), "application/octet-stream")

    def json(self, value):
        self.send(json.dumps(value).encode(), "application/json")

    def send(self, body, kind):
        self.send_response(200)
        self.send_header("Content-Type", kind)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


ThreadingHTTPServer(("127.0.0.1", PORT), Handler).serve_forever()
