# Stand-in for the game's world record server, which can't be had: a small web server that keeps,
# for each map, the fewest moves submitted since it started. It answers the two pages that
# OnlineHighScores asks for, with no trailing newline.
# Usage: python3 stubs/worldrecords/server.py [PORT]   (listens on 127.0.0.1, port 8080 by default)
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlparse, parse_qs

records = {}


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlparse(self.path)
        query = parse_qs(url.query)
        mapname = query.get("map", [""])[0]
        if mapname == "":
            answer = "ERROR: no map given"
        elif url.path.endswith("/getscore.php"):
            answer = str(records[mapname]) if mapname in records else "FAIL: no record"
        elif url.path.endswith("/submitscore.php"):
            moves = query.get("moves", [""])[0]
            if not moves.isdigit():
                answer = "ERROR: moves is not a whole number"
            else:
                records[mapname] = min(int(moves), records.get(mapname, int(moves)))
                answer = "OK"
        else:
            answer = "ERROR: unknown page"
        body = answer.encode("ascii")
        self.send_response(200)
        self.send_header("Content-Type", "text/plain")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8080
    ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
