#!/usr/bin/env python3
"""Stand-in for the mixi.jp server: a small HTTP server on 127.0.0.1 that answers proxy-style
requests (GET http://mixi.jp/... HTTP/1.1) with mixi's list pages in EUC-JP, rendered from a
JSON data file read anew at each request. Without a BF_SESSION cookie equal to the data file's
"session", every page is the login page.

Usage: mixi_server.py PORT DATAFILE
"""
import http.cookies
import http.server
import json
import sys
import urllib.parse

PAGES = {
    "/new_friend_diary.pl": ("マイミクシィ最新日記", "newFriendDiary", "diary",
                             '<a href="view_diary.pl?id={id}&owner_id={owner_id}">{title}</a> ({nickname})'),
    "/new_bbs.pl": ("コミュニティ最新書き込み", "newBbs", "bbs",
                    '<a href="view_bbs.pl?id={id}&comm_id={comm_id}">{topic}</a> ({community})'),
}
LOGIN = ('<form action="login.pl" method="post"><input type="text" name="email">'
         '<input type="password" name="password"><input type="submit" value="ログイン"></form>')


def escape(text):
    return (str(text).replace("&", "&amp;").replace("<", "&lt;")
            .replace(">", "&gt;").replace('"', "&quot;"))


class Handler(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        path = urllib.parse.urlsplit(self.path).path
        if path not in PAGES:
            self.send_error(404)
            return
        with open(sys.argv[2], encoding="utf-8") as f:
            data = json.load(f)
        cookies = http.cookies.SimpleCookie(self.headers.get("Cookie", ""))
        title, table, key, row = PAGES[path]
        if "BF_SESSION" in cookies and cookies["BF_SESSION"].value == data["session"]:
            rows = "".join('<tr><td>%s</td><td>%s</td></tr>\n' % (
                escape(entry["date"]), row.format(**{k: escape(v) for k, v in entry.items()}))
                for entry in data[key])
            body = '<table class="%s">\n%s</table>' % (table, rows)
        else:
            title, body = "ログイン", LOGIN
        page = ('<html><head><meta http-equiv="Content-Type" content="text/html; charset=EUC-JP">'
                '<title>[mixi] %s</title></head><body>\n%s\n</body></html>\n' % (title, body))
        content = page.encode("euc_jp")
        self.send_response(200)
        self.send_header("Content-Type", "text/html; charset=EUC-JP")
        self.send_header("Content-Length", str(len(content)))
        self.end_headers()
        self.wfile.write(content)


if __name__ == "__main__":
    http.server.HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
