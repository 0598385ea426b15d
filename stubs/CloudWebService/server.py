# Stand-in for the outside servers of the cloud upload service: the Unified Library SOAP web
# service (provider list, client token sessions, upload metadata), the provider web page that
# opens an upload session, and the upload endpoints of the two video sites (YouTube style
# multipart POST, Vimeo style PUT / verify / complete). Uploaded files are stored; every reply is
# built from the request and the stored upload.
import hashlib
import os
import re
import sys
import tempfile
import threading
import urllib.parse
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from xml.sax.saxutils import escape

PORT = int(os.environ.get("CLOUDWEBSERVICE_PORT", "8741"))
DATA = os.environ.get("CLOUDWEBSERVICE_DATA", os.path.join(tempfile.gettempdir(), "cloudwebservice"))
WS_NS = "http://braveren.com/UnifiedLibraryWS/"
SOAP_NS = "http://schemas.xmlsoap.org/soap/envelope/"

# Provider table: ID, name, category bits, capability bits
PROVIDERS = [(1, "YouTube", 1, 1), (2, "Vimeo", 1, 1)]

sessions = {}      # client token -> (provider, user id, authentication token)
lock = threading.Lock()


def nl(text):
    # Line breaks in the templates are written as the two characters \r\n.
    return text.replace("\n", "\\r\\n")


def upload_data(provider, base):
    if provider == "YouTube":
        headers = [("Authorization", "Bearer UL_TOKEN_AUTH_TOKEN"), ("Slug", "UL_TOKEN_FILE_NAME"),
                   ("Content-Type", 'multipart/related; boundary="UL_TOKEN_BOUNDARY_STRING"'),
                   ("Content-Length", "0"), ("Connection", "close")]
        form = nl("--UL_TOKEN_BOUNDARY_STRING\nContent-Type: application/atom+xml; charset=UTF-8\n\n"
                  '<entry xmlns="http://www.w3.org/2005/Atom" xmlns:media="http://search.yahoo.com/mrss/">'
                  "<media:group><media:title>UL_TOKEN_FILE_NAME</media:title></media:group></entry>\n")
        header = nl("--UL_TOKEN_BOUNDARY_STRING\nContent-Type: video/UL_TOKEN_FILE_TYPE\n\n")
        trailer = nl("\n--UL_TOKEN_BOUNDARY_STRING--\n")
        return ("<UploadData><UploadURL>%s/sites/youtube/upload/UL_TOKEN_USER</UploadURL><UploadHTTPHeaders>%s"
                "</UploadHTTPHeaders><UploadFormData>%s</UploadFormData><UploadFileHeader>%s</UploadFileHeader>"
                "<UploadFileTrailer>%s</UploadFileTrailer></UploadData>" % (
                    base, "".join("<Header><Name>%s</Name><Value>%s</Value></Header>" % (n, escape(v)) for n, v in headers),
                    escape(form), escape(header), escape(trailer)))
    ticket = "%s/sites/vimeo/%%s/UL_TOKEN_AUTH_TOKEN/UL_TOKEN_FILE_NAME" % base
    steps = [("Upload", "PUT", ticket % "upload", [("Content-Type", "video/UL_TOKEN_FILE_TYPE"), ("Content-Length", "0")]),
             ("Verify", "GET", ticket % "verify", []), ("Complete", "GET", ticket % "complete", [])]
    return ('<UploadData HTTPRequestList="true"><HTTPRequestList>%s</HTTPRequestList></UploadData>' % "".join(
        '<HTTPRequest Type="%s" Method="%s"><URL>%s</URL><HTTPHeaders>%s</HTTPHeaders></HTTPRequest>' % (
            t, m, u, "".join("<Header><Name>%s</Name><Value>%s</Value></Header>" % h for h in hs))
        for t, m, u, hs in steps))


def metadata(token, base):
    with lock:
        session = sessions.get(token)
    if session is None:
        return ""
    provider, user, auth = session
    return ('<ULProviderInfo Version="3.5.0" Direction="Upload"><Upload><Provider>%s</Provider><UserID>%s</UserID>'
            "<AuthenticationToken>%s</AuthenticationToken><SpaceAvailable>%d</SpaceAvailable></Upload>%s"
            "<Metadata><Title/><Description/><Tags/></Metadata></ULProviderInfo>" % (
                provider, user, auth, free_kbytes(), upload_data(provider, base)))


def free_kbytes():
    os.makedirs(DATA, exist_ok=True)
    st = os.statvfs(DATA)
    return st.f_bavail * st.f_frsize // 1024


def store(site, name, data):
    folder = os.path.join(DATA, site)
    os.makedirs(folder, exist_ok=True)
    with open(os.path.join(folder, os.path.basename(name) or "upload"), "wb") as f:
        f.write(data)
    return hashlib.sha1(data).hexdigest()


def auth_known(auth):
    with lock:
        return any(s[2] == auth for s in sessions.values())


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def reply(self, code, body, ctype="text/xml; charset=utf-8"):
        data = body.encode("utf-8")
        self.send_response(code)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(data)))
        self.send_header("Connection", "close")
        self.end_headers()
        self.wfile.write(data)
        self.close_connection = True

    def body(self):
        return self.rfile.read(int(self.headers.get("Content-Length") or 0))

    def base(self):
        return "http://" + (self.headers.get("Host") or "127.0.0.1:%d" % PORT)

    def do_GET(self):
        url = urllib.parse.urlparse(self.path)
        parts = url.path.strip("/").split("/")
        query = urllib.parse.parse_qs(url.query)
        if len(parts) == 2 and parts[0] == "webapp":
            # The provider's page: opening it with a client token starts the upload session.
            provider = next((p[1] for p in PROVIDERS if p[1].lower() == parts[1].lower()), None)
            token = (query.get("ClientToken") or [""])[0]
            if provider is None or not token:
                return self.reply(404, "<html><body>Unknown provider or token</body></html>", "text/html")
            user = "user" + hashlib.sha1(token.encode()).hexdigest()[:8]
            auth = hashlib.sha1(("auth" + token).encode()).hexdigest()
            with lock:
                sessions[token] = (provider, user, auth)
            return self.reply(200, "<html><body>%s upload session ready for %s</body></html>" % (provider, user), "text/html")
        if len(parts) == 5 and parts[:2] == ["sites", "vimeo"] and parts[2] in ("verify", "complete"):
            path = os.path.join(DATA, "vimeo", parts[4])
            if not auth_known(parts[3]) or not os.path.exists(path):
                return self.reply(200, '<rsp stat="fail"><err code="702" expl="Invalid ticket"/></rsp>')
            with open(path, "rb") as f:
                data = f.read()
            ticket = hashlib.sha1((parts[3] + parts[4]).encode()).hexdigest()[:12]
            if parts[2] == "verify":
                return self.reply(200, '<rsp stat="ok"><ticket id="%s"><chunk id="0" size="%d"/></ticket></rsp>' % (ticket, len(data)))
            video_id = int(hashlib.sha1(data).hexdigest(), 16) % 1000000000
            return self.reply(200, '<rsp stat="ok"><ticket id="%s" video_id="%d"/></rsp>' % (ticket, video_id))
        self.reply(404, "<error>Not found</error>")

    def do_PUT(self):
        parts = urllib.parse.urlparse(self.path).path.strip("/").split("/")
        data = self.body()
        if len(parts) == 5 and parts[:3] == ["sites", "vimeo", "upload"]:
            if not auth_known(parts[3]):
                return self.reply(401, "Invalid upload ticket", "text/plain")
            store("vimeo", parts[4], data)
            return self.reply(200, "", "text/plain")
        self.reply(404, "<error>Not found</error>")

    def do_POST(self):
        parts = urllib.parse.urlparse(self.path).path.strip("/").split("/")
        data = self.body()
        if parts[0] == "UnifiedLibraryWS":
            return self.soap(data)
        if len(parts) == 4 and parts[:3] == ["sites", "youtube", "upload"]:
            return self.youtube(data)
        self.reply(404, "<error>Not found</error>")

    def soap(self, data):
        try:
            body = ET.fromstring(data).find("{%s}Body" % SOAP_NS)
            call = body[0]
            op = call.tag.split("}")[-1]
            args = dict((c.tag.split("}")[-1], c.text or "") for c in call)
        except Exception as ex:
            return self.fault("Bad request: %s" % ex)
        if op == "GetProviderList":
            cat, caps = int(args.get("CategoryID") or 0), int(args.get("CapabilityID") or 0)
            result = "<NewDataSet>%s</NewDataSet>" % "".join(
                "<Provider><ID>%d</ID><Name>%s</Name><Category>%d</Category><Capabilities>%d</Capabilities>"
                "<WebAppURL>%s/webapp/%s</WebAppURL></Provider>" % (i, n, c, k, self.base(), n.lower())
                for i, n, c, k in PROVIDERS if (cat == 0 or c & cat) and (k & caps) == caps)
        elif op == "GetClientMetadata":
            result = metadata(args.get("ClientToken", ""), self.base())
        elif op == "ReleaseClientToken":
            with lock:
                result = "true" if sessions.pop(args.get("ClientToken", ""), None) else "false"
        else:
            return self.fault("Unknown operation " + op)
        self.reply(200, '<soap:Envelope xmlns:soap="%s"><soap:Body><%sResponse xmlns="%s"><%sResult>%s</%sResult>'
                   "</%sResponse></soap:Body></soap:Envelope>" % (SOAP_NS, op, WS_NS, op, escape(result), op, op))

    def fault(self, text):
        self.reply(500, '<soap:Envelope xmlns:soap="%s"><soap:Body><soap:Fault><faultcode>soap:Client</faultcode>'
                   "<faultstring>%s</faultstring></soap:Fault></soap:Body></soap:Envelope>" % (SOAP_NS, escape(text)))

    def youtube(self, data):
        auth = (self.headers.get("Authorization") or "").replace("Bearer ", "")
        if not auth_known(auth):
            return self.yt_error(401, "yt:authentication", "InvalidToken", "Authorization")
        match = re.search(r'boundary="?([^";]+)"?', self.headers.get("Content-Type") or "")
        if not match:
            return self.yt_error(400, "yt:validation", "invalid_value", "Content-Type")
        video = None
        for part in data.split(b"--" + match.group(1).encode()):
            # The part's header ends at the first blank line (either line ending).
            ends = [i for i in (part.find(b"\r\n\r\n"), part.find(b"\n\n")) if i >= 0]
            if not ends:
                continue
            cut = min(ends)
            head = part[:cut]
            content = part[cut + (4 if part.startswith(b"\r\n\r\n", cut) else 2):]
            if b"video/" in head:
                video = content[:-2] if content.endswith(b"\r\n") else content[:-1] if content.endswith(b"\n") else content
        if not video:
            return self.yt_error(400, "yt:validation", "invalid_value", "media:group/media:content")
        name = self.headers.get("Slug") or "upload"
        video_id = store("youtube", name, video)[:11]
        self.reply(201, '<entry xmlns="http://www.w3.org/2005/Atom" xmlns:media="http://search.yahoo.com/mrss/" '
                   'xmlns:yt="https://gdata.youtube.com/schemas/2007"><title>%s</title><media:group>'
                   "<media:title>%s</media:title><yt:videoid>%s</yt:videoid></media:group></entry>" % (
                       escape(name), escape(name), video_id), "application/atom+xml; charset=UTF-8")

    def yt_error(self, code, domain, error, location):
        self.reply(code, '<errors xmlns="http://schemas.google.com/g/2005"><error><domain>%s</domain><code>%s</code>'
                   '<location type="other">%s</location></error></errors>' % (domain, error, location))

    def log_message(self, fmt, *args):
        sys.stderr.write("%s\n" % (fmt % args))


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", PORT), Handler).serve_forever()
