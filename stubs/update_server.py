#!/usr/bin/env python3
# Stand-in for the vendor's update server (http://updates.example/tools/update.pl), which updater.check_update asks.
# Usage: update_server.py PORT NEWEST_VERSION [REVOKED_KEY ...]. Listens on 127.0.0.1 and works out each answer
# from the request's key and curver: status=0 with msg for a missing key or unreadable curver, status=2 for a
# revoked key, else status=1 with update=1 and new_version when curver is older than NEWEST_VERSION, or update=0.
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs, urlsplit


def version(text):
    return tuple(int(part) for part in text.split("."))


port, newest, revoked = int(sys.argv[1]), sys.argv[2], set(sys.argv[3:])
version(newest)


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        # a proxy receives the whole URL on the request line, a server only its path: urlsplit reads both
        url = urlsplit(self.path)
        if url.path != "/tools/update.pl":
            self.send_error(404)
            return
        query = parse_qs(url.query)
        key, curver = query.get("key", [""])[0], query.get("curver", [""])[0]
        try:
            if not key:
                answer = "status=0\nmsg=no registration key given"
            elif key in revoked:
                answer = "status=2\nmsg=registration key revoked"
            elif version(curver) < version(newest):
                answer = "status=1\nupdate=1\nnew_version=" + newest
            else:
                answer = "status=1\nupdate=0"
        except ValueError:
            answer = "status=0\nmsg=unreadable version: " + curver
        body = answer.encode()
        self.send_response(200)
        self.send_header("Content-Type", "text/plain")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


HTTPServer(("127.0.0.1", port), Handler).serve_forever()
