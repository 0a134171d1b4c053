# Local stand-in for the NgEcat catalogue REST service that MIRENO.Data.NgEcatDL calls (projects, tags, SAP XML); python3 stdlib only.
import argparse
import json
import os
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs
from xml.sax.saxutils import escape, quoteattr

TAG_FIELDS = ("TagId", "ProjectId", "TagVersion", "LatestVersion", "TagQty", "TagName",
              "PartNumber", "Status", "TagModel", "TagSize")
INFO_FIELDS = ("TagId", "ProjectId", "TagVersion", "TagQty", "TagName", "PartNumber",
               "TagModel", "TagSize")


def tag_input_json(tag):
    """The TagInputJSON string a tag carries: its builder inputs as Name/Value pairs."""
    return json.dumps({"Input": [{"Name": i["Name"], "Value": i["Value"]} for i in tag["Inputs"]],
                       "BuilderName": tag["Builder"], "SelectedModel": tag["TagModel"],
                       "UnitOfMeasure": 0})


def tag_fields(tag, fields):
    row = {k: tag[k] for k in fields}
    row["TagInputJSON"] = tag_input_json(tag)
    return row


def tag_configuration(tag):
    rules = []
    for n, inp in enumerate(tag["Inputs"], 1):
        rules.append({"ID": n, "Name": inp["Name"], "Type": "List", "Value": inp["Value"],
                      "ValueDesc": inp["Value"], "IsRelaxed": "false", "IsUserSelected": "true",
                      "Values": [{"Value": o, "State": "Selected" if o == inp["Value"] else "Available",
                                  "Description": o, "Image": ""} for o in inp["Options"]]})
    return {"TagConfigurationId": tag["TagId"] + "-cfg", "TagId": tag["TagId"],
            "ProducBuilder": tag["Builder"],
            "ConfigurationInput": [{"Name": i["Name"], "Value": i["Value"]} for i in tag["Inputs"]],
            "ConfigurationRules": rules}


def el(name, text):
    return "<%s>%s</%s>" % (name, escape(str(text)), name)


def attrs(**kv):
    return "".join(" %s=%s" % (k, quoteattr(str(v))) for k, v in kv.items())


def unit_attributes(cost, ton, cfm, eto=None, eto_desc=""):
    parts = [el("UNITCOST", "%.2f" % cost), el("TON", ton), el("CFM", cfm)]
    if eto:
        parts.append("<ETO%s>%s</ETO>" % (attrs(ETODESCRIPTION=eto_desc), escape(eto)))
    return "<ATTRIBUTES_LIST>%s</ATTRIBUTES_LIST>" % "".join(parts)


def sap_fragment(part, qty, chars=()):
    body = el("MATERIAL", part) + el("QUANTITY", qty)
    body += "".join("<CHARACTERISTIC%s/>" % attrs(NAME=n, VALUE=v) for n, v in chars)
    return "<SAP_ITEM>%s</SAP_ITEM>" % body


def sap_xml(project, tags):
    """Builds the PROJECT document (Mireno.Common.HybrisEntity) for the given tags."""
    out = ["<?xml version=\"1.0\" encoding=\"utf-8\"?>",
           "<PROJECT%s>" % attrs(HYBRIS_ID="", NAME=project["ProjectName"]),
           "<ATTRIBUTES_LIST><JOB%s/></ATTRIBUTES_LIST>" % attrs(
               HYBRIS_ID="", NAME=project["ProjectName"], ECAT_PROJECTID=project["ProjectID"],
               LEGACY_PROJECTNAME=""),
           "<TAGS>"]
    for t in tags:
        comps, comp_total = [], 0.0
        for seq, c in enumerate(t["Components"], 1):
            comp_total += c["UnitCost"] * c["Quantity"]
            comps.append("<COMPONENT%s>%s%s%s</COMPONENT>" % (
                attrs(SEQUENCE=seq, TYPE=c["Type"], PARTNUMBER=c["PartNumber"],
                      QUANTITY=c["Quantity"], PRICE="%.2f" % (c["UnitCost"] * c["Quantity"])),
                el("SAP_XML", sap_fragment(c["PartNumber"], c["Quantity"])),
                el("DESCRIPTION", c["Description"]),
                unit_attributes(c["UnitCost"], "", "")))
        chars = [(i["Name"], i["Value"]) for i in t["Inputs"]]
        unit = "<BASEUNIT%s>" % attrs(SEQUENCE=1, ID=t["TagId"], PARTNUMBER=t["PartNumber"],
                                       QUANTITY=t["TagQty"],
                                       PRICE="%.2f" % ((t["UnitCost"] + comp_total) * t["TagQty"]))
        unit += "<EXTENDED_DESCRIPTIONS>%s</EXTENDED_DESCRIPTIONS>" % "".join(
            el("DESCRIPTION", "%s: %s" % nv) for nv in chars)
        unit += unit_attributes(t["UnitCost"], t["Ton"], t["CFM"], t.get("ETO"), t.get("ETODescription", ""))
        if comps:
            unit += "<COMPONENTS>%s</COMPONENTS>" % "".join(comps)
        unit += el("SAP_XML", sap_fragment(t["PartNumber"], t["TagQty"], chars)) + "</BASEUNIT>"
        out.append("<TAG%s><ATTRIBUTES_LIST>%s%s</ATTRIBUTES_LIST><BASEUNITS>%s</BASEUNITS></TAG>" % (
            attrs(ECAT_TAGID=t["TagId"], NAME=t["TagName"], LAST_MODIFIED=t["LastModified"]),
            el("BUILDVERSION", t["TagVersion"]), el("MARKFOR", t["TagName"]), unit))
    out.append("</TAGS></PROJECT>")
    return "".join(out)


class Handler(BaseHTTPRequestHandler):
    data = None
    token = None

    def reply(self, status, body, ctype="application/json; charset=utf-8"):
        raw = (body if isinstance(body, str) else json.dumps(body)).encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(raw)))
        self.end_headers()
        self.wfile.write(raw)

    def find_tag(self, tag_id):
        return next((t for t in self.data["tags"] if t["TagId"].lower() == (tag_id or "").lower()), None)

    def route(self, method):
        if self.headers.get("XUsername") != self.token:
            return self.reply(401, {"Message": "Missing or invalid XUsername token."})
        url = urlsplit(self.path)
        path, query = url.path.strip("/").lower(), parse_qs(url.query)
        arg = lambda name: (query.get(name) or [""])[0]
        body = None
        if method == "POST":
            try:
                body = json.loads(self.rfile.read(int(self.headers.get("Content-Length") or 0)) or b"null")
            except ValueError:
                return self.reply(400, {"Message": "Request body is not valid JSON."})
        if (method, path) == ("GET", "project/getallprojectlist"):
            return self.reply(200, [dict(p, ProjectResult=None) for p in self.data["projects"]])
        if (method, path) == ("POST", "tag/gettaglistex"):
            pid = arg("projectId").lower()
            if not any(p["ProjectID"].lower() == pid for p in self.data["projects"]):
                return self.reply(404, {"Message": "Project %s not found." % arg("projectId")})
            key, value = (body or {}).get("Key"), str((body or {}).get("Value", ""))
            tags = [t for t in self.data["tags"] if t["ProjectId"].lower() == pid
                    and (not key or str(t.get(key, "")).upper() == value.upper())]
            return self.reply(200, [tag_fields(t, TAG_FIELDS) for t in tags])
        if method == "GET" and path in ("tag/gettaginformation", "tag/gettagconfiguration"):
            tag = self.find_tag(arg("tagId"))
            if tag is None:
                return self.reply(404, {"Message": "Tag %s not found." % arg("tagId")})
            return self.reply(200, tag_fields(tag, INFO_FIELDS) if path.endswith("information") else tag_configuration(tag))
        if (method, path) == ("POST", "integrationapi/getsapxml"):
            if not isinstance(body, list) or not body:
                return self.reply(400, {"Message": "Body must be a JSON array of tag ids."})
            tags = [self.find_tag(str(i)) for i in body]
            if None in tags:
                return self.reply(404, {"Message": "Unknown tag id in %s." % json.dumps(body)})
            project = next(p for p in self.data["projects"] if p["ProjectID"] == tags[0]["ProjectId"])
            return self.reply(200, sap_xml(project, tags), "application/xml; charset=utf-8")
        return self.reply(404, {"Message": "No resource matches %s %s." % (method, url.path)})

    def do_GET(self):
        self.route("GET")

    def do_POST(self):
        self.route("POST")


def main():
    ap = argparse.ArgumentParser()
    ap.add_argument("--port", type=int, default=18082)
    ap.add_argument("--token", default="mireno-local-token")
    args = ap.parse_args()
    with open(os.path.join(os.path.dirname(os.path.abspath(__file__)), "data.json"), encoding="utf-8") as f:
        Handler.data = json.load(f)
    Handler.token = args.token
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    print("NgEcat stand-in listening on http://127.0.0.1:%d/" % args.port, flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass
    finally:
        server.server_close()


if __name__ == "__main__":
    main()
