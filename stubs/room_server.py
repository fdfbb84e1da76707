"""Stand-in for the live-streaming site's room API (www.panda.tv/api_room) and its stream hosts
(plN.live.panda.tv), served as an HTTP proxy on 127.0.0.1:PORT.

Usage: python3 stubs/room_server.py PORT [ROOMS_FILE]   (ROOMS_FILE defaults to stubs/rooms.json)
"""
import gzip, json, os, socket, struct, sys, time
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

ROOMS = {}
TAG_MS = 100  # one tag for each 100 ms of broadcast


def room_reply(room):
    """The room as the site lays it out: the streamer's name first, the room's status last."""
    if room is None:
        return {"errno": 200, "errmsg": "room not found", "data": ""}
    return {"errno": 0, "errmsg": "", "data": {
        "hostinfo": {"name": room["hostname"]},
        "roominfo": {"id": room["roomid"], "name": room["title"], "status": room["status"]},
        "videoinfo": {"room_key": room["room_key"], "plflag": room["plflag"], "status": room["status"]}}}


def flv_tag(timestamp, payload):
    """An FLV video tag followed by its PreviousTagSize."""
    header = bytes([9]) + len(payload).to_bytes(3, "big") + (timestamp & 0xFFFFFF).to_bytes(3, "big")
    header += bytes([timestamp >> 24 & 0xFF]) + bytes(3)
    return header + payload + struct.pack(">I", len(header) + len(payload))


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        host = url.hostname or ""
        if host == "www.panda.tv" and url.path == "/api_room":
            roomid = parse_qs(url.query).get("roomid", [""])[0]
            body = json.dumps(room_reply(ROOMS.get(roomid)), separators=(",", ":")).encode()
            body = gzip.compress(body)
            self.send_response(200)
            self.send_header("Content-Type", "application/json")
            self.send_header("Content-Encoding", "gzip")
            self.send_header("Content-Length", str(len(body)))
            self.end_headers()
            self.wfile.write(body)
            return
        room = self.live_room(host, url.path)
        if room is None:
            self.send_error(404)
            return
        self.send_response(200)
        self.send_header("Content-Type", "video/x-flv")
        self.end_headers()
        try:
            self.wfile.write(b"FLV\x01\x01\x00\x00\x00\x09" + bytes(4))
            start = time.monotonic()
            for n in range(int(room["seconds"] * 1000 / TAG_MS)):
                delay = start + n * TAG_MS / 1000 - time.monotonic()
                if delay > 0:
                    time.sleep(delay)
                self.wfile.write(flv_tag(n * TAG_MS, bytes([0x17, 1]) + n.to_bytes(4, "big") * 64))
                self.wfile.flush()
            if room.get("reset"):  # the connection is cut off instead of closed
                self.connection.setsockopt(socket.SOL_SOCKET, socket.SO_LINGER, struct.pack("ii", 1, 0))
                self.connection.close()
        except (BrokenPipeError, ConnectionResetError):
            pass

    def live_room(self, host, path):
        """The live room whose key is in the path and whose servers hold the pl host, or None."""
        if not (host.startswith("pl") and host.endswith(".live.panda.tv") and path.startswith("/live_panda/")
                and path.endswith(".flv")):
            return None
        number, key = host[2:-len(".live.panda.tv")], path[len("/live_panda/"):-len(".flv")]
        for room in ROOMS.values():
            if room["room_key"] == key and room["status"] == "2" and number in map(str, room["servers"]):
                return room
        return None


if __name__ == "__main__":
    rooms_file = sys.argv[2] if len(sys.argv) > 2 else os.path.join(os.path.dirname(__file__), "rooms.json")
    with open(rooms_file, encoding="utf-8") as f:
        ROOMS = {str(room["roomid"]): room for room in json.load(f)}
    ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
