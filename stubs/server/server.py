#!/usr/bin/env python3
"""Stand-in for the GalvoTia server and its UFB availability server.

Python 3 standard library only. One port serves HTTP and HTTPS: a connection whose first byte is
0x16 (a TLS handshake) is served over TLS with cert/server.crt and cert/server.key, made by
make_cert.sh. Users and meetings are read from data.json beside this file; changes are kept in
memory only.

  POST /soap/zapmain.py  {"f": name, "p": [args]} -> {"e": 0, "r": result} or {"e": code, "m": message}
  GET  /v0/isbusy?nick=&user_ip=&client_version= -> {"status": {"result": "200", "message": ...},
       "fb_info": {"isbusy": bool, "minutes_until_change": int}}

Usage: server.py [port]   (default 8443, on 127.0.0.1)
"""
import datetime
import hashlib
import http.server
import json
import math
import os
import secrets
import socket
import ssl
import sys
import threading
import urllib.parse

HERE = os.path.dirname(os.path.abspath(__file__))
TIME_FORMAT = "%Y%m%d%H%M"
API_VERSION = "5"
# get_changed_meetings answers firsttime = this many days before now.
CACHE_DAYS = 30

with open(os.path.join(HERE, "data.json")) as data_file:
    DATA = json.load(data_file)
USERS = DATA["users"]
MEETINGS = DATA["meetings"]
sessions = {}
# Ids of changed meetings, oldest first; a bookmark is a position in this list.
changes = [m["meetingid"] for m in MEETINGS]
uninstalls = []
lock = threading.Lock()


class Fault(Exception):
    """An error answer: the codes are those WSAUtils.GetAssociatedException knows."""

    def __init__(self, code, message):
        super().__init__(message)
        self.code = code


def now():
    return datetime.datetime.now(datetime.timezone.utc).replace(tzinfo=None)


def parse_time(text):
    return datetime.datetime.strptime(text, TIME_FORMAT)


def find_user(email_or_id):
    """The user with that user id or e-mail address (any case), or None."""
    key = str(email_or_id).lower()
    return next((u for u in USERS if u["userid"] == key or key in (e.lower() for e in u["emails"])), None)


def session_user(session_id):
    user = sessions.get(session_id)
    if user is None:
        raise Fault(314, "invalid session")
    return user


def is_member(meeting, user):
    return any(a["userid"] == user["userid"] for a in meeting["attendees"])


def find_meeting(user, meeting_id):
    if not meeting_id.isdigit():
        raise Fault(101, "malformed meeting id")
    meeting = next((m for m in MEETINGS if m["meetingid"] == meeting_id), None)
    if meeting is None or meeting.get("deleted") or not is_member(meeting, user):
        raise Fault(312, "unknown meeting")
    return meeting


def meeting_info(meeting):
    """A meeting as WSAMeetingUtils.GetMeetingFromServerDetails reads it."""
    info = {k: v for k, v in meeting.items() if k not in ("times", "attendees")}
    info["times"] = [[t, meeting["duration"]] for t in meeting["times"]]
    info["attendees"] = []
    for attendee in meeting["attendees"]:
        user = find_user(attendee["userid"])
        info["attendees"].append({
            "userid": user["userid"], "firstname": user["firstname"], "lastname": user["lastname"],
            "email": user["emails"][0], "attendee": attendee["attendee"],
            "authorization": attendee["authorization"],
            "availability": sorted(attendee.get("availability", {}).items())})
    return info


def login_5(browser_ip, email_or_id, password_sha, client_version):
    user = find_user(email_or_id)
    if user is None or password_sha.lower() != hashlib.sha1(user["password"].encode("utf-8")).hexdigest():
        raise Fault(313, "login failed")
    session_id = secrets.token_hex(16)
    sessions[session_id] = user
    # "e": a session whose e-mail address is not verified yet.
    return [session_id, user["userid"], "a" if user["verified"] else "e", user["emails"][0]]


def logout(session_id):
    session_user(session_id)
    del sessions[session_id]


def verify_session_id(session_id, email_or_id):
    user = sessions.get(session_id)
    return 1 if user is not None and user is find_user(email_or_id) else 0


def user_get_info(session_id, email_or_id):
    session_user(session_id)
    user = find_user(email_or_id)
    if user is None:
        raise Fault(312, "unknown user")
    return ([["userid", user["userid"]], ["firstname", user["firstname"]], ["lastname", user["lastname"]],
             ["nick", user["nick"]], ["emailaddresses", [[e] for e in user["emails"]]],
             ["mytimeurl", user["mytimeurl"]]]
            + [[k, v] for k, v in sorted(user.get("props", {}).items())])


def ufb_publish_get_info_2(session_id):
    user = session_user(session_id)
    return [user["publish_flags"], user["publish_url"]]


def userprops_secure_put(session_id, name_value_pairs):
    props = session_user(session_id).setdefault("props", {})
    props.update((str(name), value) for name, value in name_value_pairs)


def get_changed_meetings(session_id, since_bookmark, info_mask):
    user = session_user(session_id)
    mine = [m for m in MEETINGS if is_member(m, user)]
    if not since_bookmark:
        reply_type = "full"
        meetings = [meeting_info(m) for m in mine if not m.get("deleted")]
    else:
        if not since_bookmark.isdigit():
            raise Fault(101, "malformed bookmark")
        reply_type = "partial"
        changed = set(changes[int(since_bookmark):])
        meetings = [{"changetype": "d", "id": m["meetingid"]} if m.get("deleted") else meeting_info(m)
                    for m in mine if m["meetingid"] in changed]
    first_time = now() - datetime.timedelta(days=CACHE_DAYS)
    return {"replytype": reply_type, "meetings": meetings, "bookmark": str(len(changes)),
            "firsttime": first_time.strftime(TIME_FORMAT)}


def meeting_get_info_3(session_id, meeting_id, change_count, info_mask):
    meeting = find_meeting(session_user(session_id), meeting_id)
    return {} if change_count == meeting["changecount"] else meeting_info(meeting)


def times_statuses_modify_3(session_id, meeting_id, attendee_id, time_status_pairs, get_status):
    meeting = find_meeting(session_user(session_id), meeting_id)
    user = find_user(attendee_id)
    attendee = next((a for a in meeting["attendees"]
                     if user is not None and a["userid"] == user["userid"]), None)
    if attendee is None:
        raise Fault(312, "not an attendee of this meeting")
    statuses = dict(time_status_pairs)
    if any(t not in meeting["times"] or s not in ("v", "p", "x", "-") for t, s in statuses.items()):
        raise Fault(101, "malformed time or status")
    attendee.setdefault("availability", {}).update(statuses)
    meeting["changecount"] += 1
    changes.append(meeting_id)
    return meeting.get("status", "") if get_status else ""


def get_API_version():
    return API_VERSION


def log_addin_uninstall(user_ip, user_id, addin_version, reason, feedback):
    uninstalls.append([user_ip, user_id, addin_version, reason, feedback])
    print("uninstall logged:", uninstalls[-1], file=sys.stderr)
    return "ok"


FUNCTIONS = {f.__name__: f for f in (
    login_5, logout, verify_session_id, user_get_info, ufb_publish_get_info_2, userprops_secure_put,
    get_changed_meetings, meeting_get_info_3, times_statuses_modify_3, get_API_version, log_addin_uninstall)}


def call(body):
    """Runs one {"f", "p"} request; wrong counts or types of parameters are code 101."""
    try:
        request = json.loads(body)
        function = FUNCTIONS.get(request.get("f"))
        if function is None:
            raise Fault(404, "unknown function")
        with lock:
            return {"e": 0, "r": function(*request.get("p", []))}
    except Fault as e:
        return {"e": e.code, "m": str(e)}
    except (TypeError, ValueError, KeyError, AttributeError) as e:
        return {"e": 101, "m": "malformed parameter: %s" % e}


def is_busy(nick):
    """Whether the user with that nick is in a confirmed meeting now, and for how long that stays so."""
    user = next((u for u in USERS if u["nick"].lower() == nick.lower()), None)
    if user is None:
        return {"status": {"result": "404", "message": "unknown nick"}}
    t = now()
    starts = [(parse_time(m["confirmedtime"]), m["duration"]) for m in MEETINGS
              if m.get("status") in ("v", "c") and not m.get("deleted") and is_member(m, user)]
    spans = [(start, start + datetime.timedelta(minutes=duration)) for start, duration in starts]
    ends = [end for start, end in spans if start <= t < end]
    change = max(ends) if ends else min((start for start, end in spans if start > t), default=None)
    fb_info = {"isbusy": bool(ends)}
    if change is not None:
        fb_info["minutes_until_change"] = math.ceil((change - t).total_seconds() / 60)
    return {"status": {"result": "200", "message": "OK"}, "fb_info": fb_info}


class Handler(http.server.BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def do_POST(self):
        if urllib.parse.urlsplit(self.path).path != "/soap/zapmain.py":
            return self.send_error(404)
        self.reply(call(self.rfile.read(int(self.headers.get("Content-Length", 0)))))

    def do_GET(self):
        url = urllib.parse.urlsplit(self.path)
        if url.path != "/v0/isbusy":
            return self.send_error(404)
        with lock:
            self.reply(is_busy(urllib.parse.parse_qs(url.query).get("nick", [""])[0]))

    def reply(self, answer):
        body = json.dumps(answer).encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


class Server(http.server.ThreadingHTTPServer):
    daemon_threads = True

    def finish_request(self, sock, address):
        # Peek at the first byte: 0x16 starts a TLS handshake, anything else is plain HTTP.
        if sock.recv(1, socket.MSG_PEEK) != b"\x16":
            return super().finish_request(sock, address)
        with self.tls.wrap_socket(sock, server_side=True) as tls_sock:
            super().finish_request(tls_sock, address)


if __name__ == "__main__":
    cert, key = (os.path.join(HERE, "cert", name) for name in ("server.crt", "server.key"))
    if not os.path.exists(cert):
        sys.exit("No %s: run %s first." % (cert, os.path.join(HERE, "make_cert.sh")))
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8443
    server = Server(("127.0.0.1", port), Handler)
    server.tls = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    server.tls.load_cert_chain(cert, key)
    print("GalvoTia server stand-in on http://localhost:%d and https://localhost:%d" % (port, port),
          flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass
