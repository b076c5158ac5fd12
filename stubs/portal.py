# Stand-in for the game portal: serves the pages the launcher asks for, as its HTTP proxy.
# Usage: python3 portal.py [PORT] [DATA_FILE]; prints its address once it listens.
import hashlib, http.server, json, os, sys, urllib.parse

here = os.path.dirname(os.path.abspath(__file__))
data_file = sys.argv[2] if len(sys.argv) > 2 else os.path.join(here, "portal.json")


class Portal(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        url = urllib.parse.urlsplit(self.path)
        page = url.path.rsplit("/", 1)[-1]
        query = dict(urllib.parse.parse_qsl(url.query))
        with open(data_file) as f:
            data = json.load(f)
        try:
            if page == "GetMD5Hash.php":
                with open(os.path.join(here, "Helium.exe"), "rb") as f:
                    body = hashlib.md5(f.read()).hexdigest()
            elif page == "launcherversion.php":
                body = data["version"]
            elif page == "placeid2placeinfo.php":
                body = json.dumps(data["places"][query["placeid"]])
            elif page == "clientbans.php":
                body = data["ban"]
            elif page == "ticket2username.php":
                user = data["tickets"][query["ticket"]]
                body = data["ban"] if user in data["banned"] else user
            else:
                raise KeyError(page)
        except KeyError:
            return self.send_error(404)
        self.send_response(200)
        self.end_headers()
        self.wfile.write(body.encode())


server = http.server.HTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 0), Portal)
print("http://127.0.0.1:%d" % server.server_port, flush=True)
server.serve_forever()
