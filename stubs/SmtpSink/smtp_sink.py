#!/usr/bin/env python3
"""Stand-in for the mail server that scheduled reports are sent to: a small SMTP sink on this
machine. It accepts every message (and any AUTH LOGIN/PLAIN login) and writes each one, as
received, to a numbered .eml file in the given folder.

    python3 stubs/SmtpSink/smtp_sink.py [--port 2525] [--dir bin/Mail]
"""
import argparse
import os
import socketserver


class Session(socketserver.StreamRequestHandler):
    def send(self, line):
        self.wfile.write((line + "\r\n").encode())

    def handle(self):
        self.send("220 localhost SMTP sink")
        sender, rcpts = "", []
        while True:
            raw = self.rfile.readline()
            if not raw:
                return
            line = raw.decode("utf-8", "replace").rstrip("\r\n")
            verb = line[:4].upper()
            if verb == "EHLO":
                self.send("250-localhost")
                self.send("250 AUTH LOGIN PLAIN")
            elif verb == "HELO":
                self.send("250 localhost")
            elif verb == "AUTH":
                words = line.split()
                prompts = {"LOGIN": ["334 VXNlcm5hbWU6", "334 UGFzc3dvcmQ6"], "PLAIN": ["334 "]}.get(words[1].upper(), [])
                # an initial response on the AUTH line answers the first prompt
                for prompt in prompts[len(words) - 2:]:
                    self.send(prompt)
                    self.rfile.readline()
                self.send("235 Authentication successful")
            elif verb == "MAIL":
                sender, rcpts = line.split(":", 1)[1].strip(), []
                self.send("250 OK")
            elif verb == "RCPT":
                rcpts.append(line.split(":", 1)[1].strip())
                self.send("250 OK")
            elif verb == "DATA":
                self.send("354 End data with <CR><LF>.<CR><LF>")
                data = []
                while True:
                    part = self.rfile.readline()
                    if not part or part in (b".\r\n", b".\n"):
                        break
                    data.append(part[1:] if part.startswith(b"..") else part)
                self.server.save(sender, rcpts, b"".join(data))
                self.send("250 OK queued")
            elif verb == "QUIT":
                self.send("221 Bye")
                return
            elif verb == "RSET":
                sender, rcpts = "", []
                self.send("250 OK")
            elif verb == "NOOP":
                self.send("250 OK")
            else:
                self.send("502 Command not implemented")


class Sink(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True

    def __init__(self, port, folder):
        super().__init__(("127.0.0.1", port), Session)
        self.folder = folder
        os.makedirs(folder, exist_ok=True)

    def save(self, sender, rcpts, message):
        count = len([f for f in os.listdir(self.folder) if f.endswith(".eml")])
        path = os.path.join(self.folder, "mail%04d.eml" % (count + 1))
        with open(path, "wb") as f:
            f.write(("X-Sink-From: %s\r\nX-Sink-To: %s\r\n" % (sender, ", ".join(rcpts))).encode())
            f.write(message)
        print("saved", path, flush=True)


if __name__ == "__main__":
    args = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    args.add_argument("--port", type=int, default=2525)
    args.add_argument("--dir", default=os.path.join("bin", "Mail"))
    options = args.parse_args()
    with Sink(options.port, options.dir) as server:
        print("SMTP sink on 127.0.0.1:%d, mail in %s" % (options.port, options.dir), flush=True)
        server.serve_forever()
