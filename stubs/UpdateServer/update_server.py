#!/usr/bin/env python3
"""Stand-in for the update server that AutoCheck2 asks for the latest build.

It answers any GET carrying prodcode=<product signature> (AutoCheck2 sends
.../latestbuild.php?prodcode=..&langid=..&CurrentBuild=..&eval=..) with the latest build of
that product as plain decimal text, read at each request from its data file (lines
"<prodcode> <build>", '#' starts a comment); an unknown product gets "0". Run it as the HTTP
proxy of the program (http_proxy=http://127.0.0.1:<port>), so the URL host in the code stays.

    python3 update_server.py [port] [data file]     (defaults: 8731, latestbuilds.txt beside it)
"""
import os
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import urlsplit, parse_qs

PORT = int(sys.argv[1]) if len(sys.argv) > 1 else 8731
DATA = sys.argv[2] if len(sys.argv) > 2 else os.path.join(os.path.dirname(os.path.abspath(__file__)), "latestbuilds.txt")


def latest_build(product):
	with open(DATA) as data:
		for line in data:
			fields = line.split("#")[0].split()
			if len(fields) == 2 and fields[0] == product:
				return fields[1]
	return "0"


class Handler(BaseHTTPRequestHandler):
	def do_GET(self):
		query = parse_qs(urlsplit(self.path).query)
		body = latest_build(query.get("prodcode", [""])[0]).encode("ascii")
		self.send_response(200)
		self.send_header("Content-Type", "text/plain")
		self.send_header("Content-Length", str(len(body)))
		self.end_headers()
		self.wfile.write(body)


if __name__ == "__main__":
	HTTPServer(("127.0.0.1", PORT), Handler).serve_forever()
