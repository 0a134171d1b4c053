# Local stand-in for the commerce REST server that HybrisConnect.Component.HybrisService calls (token, projects, quotes, tags, tag submit); python3 stdlib only.
import argparse
import json
import os
import re
import secrets
import signal
import threading
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs, unquote

ET.register_namespace("xsi", "http://www.w3.org/2001/XMLSchema-instance")
ET.register_namespace("xsd", "http://www.w3.org/2001/XMLSchema")


class Fault(Exception):
    def __init__(self, status, message):
        super().__init__(message)
        self.status = status


def name_pattern(raw):
    """The search segment as a regex in which every '%' is a wildcard. The caller turns spaces into
    '%' and may send a lone '%' as %25, so a run of %XX escapes matches decoded or as '%' + text."""
    parts = []
    for i, piece in enumerate(re.split(r"((?:%[0-9A-Fa-f]{2})+)", raw)):
        if i % 2 == 0:
            parts.append(".*".join(map(re.escape, piece.split("%"))))
            continue
        alts = [".*" + ".*".join(map(re.escape, piece.split("%")[1:]))]
        try:
            alts.append(".*".join(map(re.escape, unquote(piece, errors="strict").split("%"))))
        except UnicodeDecodeError:
            pass
        parts.append("(?:%s)" % "|".join(alts))
    return re.compile("".join(parts), re.IGNORECASE | re.DOTALL)


def xml_list(root, child, rows, keys):
    el = ET.Element(root)
    for row in rows:
        item = ET.SubElement(el, child)
        for key, value in zip(keys, row):
            ET.SubElement(item, key).text = value
    return el


class Handler(BaseHTTPRequestHandler):
    projects = {}
    tags = {}          # (project id, quote uid) -> {ECAT_TAGID: TAG element}
    tokens = set()
    lock = threading.Lock()
    client_id = client_secret = ""

    def reply(self, status, body, ctype="application/xml; charset=utf-8"):
        if isinstance(body, ET.Element):
            body = ET.tostring(body, encoding="unicode")
        raw = body.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(raw)))
        self.end_headers()
        self.wfile.write(raw)

    def error_list(self, status, kind, message):
        root = ET.Element("errorList")
        err = ET.SubElement(root, "errors")
        ET.SubElement(err, "type").text = kind
        ET.SubElement(err, "message").text = message
        self.reply(status, root)

    def body(self):
        return self.rfile.read(int(self.headers.get("Content-Length") or 0)).decode("utf-8")

    def project(self, pid):
        if pid not in self.projects:
            raise Fault(404, "Project %s not found" % pid)
        return self.projects[pid]

    def quote(self, pid, uid):
        for q in self.project(pid)["quotes"]:
            if q["uid"] == uid:
                return q
        raise Fault(404, "Quote %s not found in project %s" % (uid, pid))

    def token(self):
        form = parse_qs(self.body())
        if (form.get("client_id", [""])[0] != self.client_id
                or form.get("client_secret", [""])[0] != self.client_secret):
            return self.reply(401, json.dumps({"error": "invalid_client"}), "application/json")
        token = secrets.token_hex(16)
        self.tokens.add(token)
        self.reply(200, json.dumps({"access_token": token, "token_type": "bearer", "expires_in": 3600}),
                   "application/json")

    def listed(self, projects):
        return xml_list("projects", "project", [(p["id"], p["name"]) for p in projects], ("id", "name"))

    def route(self, method):
        url = urlsplit(self.path)
        query = parse_qs(url.query, keep_blank_values=True)
        seg = url.path.strip("/").split("/")
        if method == "POST" and seg == ["authorizationserver", "oauth", "token"]:
            return self.token()
        if seg[0] != "crmwebservices":
            return self.error_list(404, "UnknownIdentifierError", "No resource at " + url.path)
        token = query.get("access_token", [""])[0]
        if token not in self.tokens:
            return self.error_list(401, "InvalidTokenError", "Invalid access token: " + token)
        if not self.headers.get("ECATUSER") or not self.headers.get("PASSPHRASE"):
            return self.reply(403, json.dumps({"errors": [{"message": "ECATUSER and PASSPHRASE headers are required",
                                                           "type": "ForbiddenError"}]}), "application/json")
        try:
            self.reply(200, self.crm(method, seg[1:], query))
        except Fault as f:
            self.error_list(f.status, "UnknownIdentifierError", str(f))

    def crm(self, method, seg, query):
        n = len(seg)
        if method == "POST" and seg == ["projects", "submit-tag"]:
            return self.submit(self.body())
        if method != "GET" or n < 1 or seg[0] != "projects":
            raise Fault(404, "No resource at /crmwebservices/" + "/".join(seg))
        if n == 1:
            after = query.get("after", [""])[0][:10]
            before = query.get("before", [""])[0][:10]
            return self.listed(p for p in self.projects.values()
                               if (not after or p["modified"] >= after) and (not before or p["modified"] <= before))
        if n == 3 and seg[1] == "search":
            pattern = name_pattern(seg[2])
            return self.listed(p for p in self.projects.values() if pattern.fullmatch(p["name"]))
        pid = unquote(seg[1])
        if n == 3 and seg[2] == "quotes":
            return xml_list("quotes", "quote", [(q["uid"], q["name"]) for q in self.project(pid)["quotes"]],
                            ("uid", "name"))
        if n in (5, 6) and seg[2] == "quotes" and seg[4] == "tags":
            uid = unquote(seg[3])
            quote = self.quote(pid, uid)
            with self.lock:
                stored = dict(self.tags.get((pid, uid), {}))
            if n == 5:
                return xml_list("tags", "tag", [(t.get("ECAT_TAGID"), t.get("NAME")) for t in stored.values()],
                                ("id", "name"))
            tag_id = unquote(seg[5])
            if tag_id not in stored:
                raise Fault(404, "Tag %s not found in quote %s" % (tag_id, uid))
            root = ET.Element("PROJECT", HYBRIS_ID=pid, NAME=self.projects[pid]["name"])
            ET.SubElement(ET.SubElement(root, "ATTRIBUTES_LIST"), "JOB", HYBRIS_ID=uid, NAME=quote["name"])
            ET.SubElement(root, "TAGS").append(stored[tag_id])
            return root
        raise Fault(404, "No resource at /crmwebservices/" + "/".join(seg))

    def submit(self, text):
        try:
            root = ET.fromstring(text.encode("utf-8"))
        except ET.ParseError as e:
            raise Fault(400, "Body is no XML: %s" % e)
        job = root.find("ATTRIBUTES_LIST/JOB")
        if root.tag != "PROJECT" or not root.get("HYBRIS_ID") or job is None or not job.get("HYBRIS_ID"):
            raise Fault(400, "Body must be a PROJECT with HYBRIS_ID and ATTRIBUTES_LIST/JOB/@HYBRIS_ID")
        pid, uid = root.get("HYBRIS_ID"), job.get("HYBRIS_ID")
        self.quote(pid, uid)
        new = root.findall("TAGS/TAG")
        if any(not t.get("ECAT_TAGID") for t in new):
            raise Fault(400, "Every TAG needs an ECAT_TAGID")
        with self.lock:
            stored = self.tags.setdefault((pid, uid), {})
            for t in new:
                t.tail = None
                stored[t.get("ECAT_TAGID")] = t
        reply = ET.Element("PROJECT", HYBRIS_ID=pid, NAME=self.projects[pid]["name"])
        ET.SubElement(ET.SubElement(reply, "MESSAGES"), "MESSAGE").text = "%d tag(s) saved to quote %s" % (len(new), uid)
        return reply

    def do_GET(self):
        self.route("GET")

    def do_POST(self):
        self.route("POST")


def stop(*_):
    raise KeyboardInterrupt


def main():
    ap = argparse.ArgumentParser()
    ap.add_argument("--port", type=int, default=18081)
    ap.add_argument("--client-id", default="mireno-client")
    ap.add_argument("--client-secret", default="mireno-secret")
    args = ap.parse_args()
    with open(os.path.join(os.path.dirname(os.path.abspath(__file__)), "data.json"), encoding="utf-8") as f:
        for p in json.load(f)["projects"]:
            Handler.projects[p["id"]] = p
            for q in p["quotes"]:
                Handler.tags[(p["id"], q["uid"])] = {t.get("ECAT_TAGID"): t for t in map(ET.fromstring, q.pop("tags", []))}
    Handler.client_id, Handler.client_secret = args.client_id, args.client_secret
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    for sig in (signal.SIGTERM, signal.SIGINT):
        signal.signal(sig, stop)
    print("Commerce stand-in listening on http://127.0.0.1:%d/" % args.port, flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass
    finally:
        server.server_close()


if __name__ == "__main__":
    main()
