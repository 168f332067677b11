#!/usr/bin/env python3
"""STAND-IN for the internet time page that MainForm.GetNistTime reads
(http://nist.time.gov/actualtime.cgi...): a small HTTP server on 127.0.0.1:80 answering with
<timestamp time="..." delay="..."/>, the time in microseconds since 1970 UTC, shifted by the
offset given when it starts, so that a wrong clock can be shown. Start it with
stubs/time/start.sh [offset-minutes].
"""
import argparse
import http.server
import time


def main():
    parser = argparse.ArgumentParser(description="time page stand-in")
    parser.add_argument("--offset-minutes", type=float, default=0)
    parser.add_argument("--port", type=int, default=80)
    args = parser.parse_args()

    class Handler(http.server.BaseHTTPRequestHandler):
        def do_GET(self):
            if not self.path.startswith("/actualtime.cgi"):
                self.send_error(404)
                return
            micros = int((time.time() + args.offset_minutes * 60) * 1000000)
            body = ('<timestamp time="%d" delay="%d"/>' % (micros, micros)).encode("ascii")
            self.send_response(200)
            self.send_header("Content-Type", "text/xml")
            self.send_header("Content-Length", str(len(body)))
            self.end_headers()
            self.wfile.write(body)

    server = http.server.ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    print("time stand-in on 127.0.0.1:%d, offset %s minutes" % (args.port, args.offset_minutes), flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
