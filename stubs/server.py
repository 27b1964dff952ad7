"""Stand-in for the MelleVex server (route API, route download, static picture, log upload).

Answers from a routes data file (routes.json beside this file unless a path is given):
    python3 server.py [port] [data file]
"""
import base64, io, json, struct, sys, tarfile, zlib
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, unquote
from xml.sax.saxutils import escape

PORT = int(sys.argv[1]) if len(sys.argv) > 1 else 8457
DATA = json.load(open(sys.argv[2] if len(sys.argv) > 2 else __file__.rsplit('/', 1)[0] + '/routes.json'))


def version(text):
    return tuple(int(part) for part in text.split('.'))


def gpx(route, variant):
    ns = 'http://www.topografix.com/GPX/' + variant[:3].replace('.', '/')
    points = ''.join('<rtept lat="%s" lon="%s"><name>%s</name></rtept>' % (lat, lon, escape(name))
                     for lat, lon, name in route['waypoints'])
    track = ''
    if variant == '1.1beta':  # the beta variant carries the route as a track as well
        track = '<trk><name>%s</name><trkseg>%s</trkseg></trk>' % (
            escape(route['name']), ''.join('<trkpt lat="%s" lon="%s"/>' % (lat, lon) for lat, lon, _ in route['waypoints']))
    return ('<?xml version="1.0" encoding="UTF-8"?>\n<gpx version="%s" creator="MelleVex" xmlns="%s">'
            '<rte><name>%s</name>%s</rte>%s</gpx>\n') % (variant[:3], ns, escape(route['name']), points, track)


def itn(route):
    points = route['waypoints']
    return ''.join('%d|%d|%s|%d|\r\n' % (round(lon * 100000), round(lat * 100000), name,
                                         4 if i == 0 else 2 if i == len(points) - 1 else 0)
                   for i, (lat, lon, name) in enumerate(points))


def kml(route):
    placemarks = ''.join('<Placemark><name>%s</name><Point><coordinates>%s,%s</coordinates></Point></Placemark>'
                         % (escape(name), lon, lat) for lat, lon, name in route['waypoints'])
    line = ' '.join('%s,%s' % (lon, lat) for lat, lon, _ in route['waypoints'])
    return ('<?xml version="1.0" encoding="UTF-8"?>\n<kml xmlns="http://www.opengis.net/kml/2.2"><Document>'
            '<name>%s</name>%s<Placemark><LineString><coordinates>%s</coordinates></LineString></Placemark>'
            '</Document></kml>\n') % (escape(route['name']), placemarks, line)


def tar_gz(route):
    content = gpx(route, '1.1').encode()
    buffer = io.BytesIO()
    with tarfile.open(fileobj=buffer, mode='w:gz') as archive:
        member = tarfile.TarInfo(route['name'] + '.gpx')
        member.size = len(content)
        archive.addfile(member, io.BytesIO(content))
    return buffer.getvalue()


def blank_png(width, height):
    def chunk(kind, data):
        return struct.pack('>I', len(data)) + kind + data + struct.pack('>I', zlib.crc32(kind + data))
    rows = b''.join(b'\x00' + b'\xc0\xc0\xc0\xff' * width for _ in range(height))  # RGBA: Mono draws it
    return (b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', width, height, 8, 6, 0, 0, 0))
            + chunk(b'IDAT', zlib.compress(rows)) + chunk(b'IEND', b''))


class Handler(BaseHTTPRequestHandler):
    def send(self, status, body=b'', kind='text/plain'):
        body = body.encode() if isinstance(body, str) else body
        self.send_response(status)
        self.send_header('Content-Type', kind)
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        parts = [unquote(p) for p in self.path.strip('/').split('/')]
        # /connectorapi/route/route/<key>/windows/<version>
        if parts[:3] == ['connectorapi', 'route', 'route'] and len(parts) == 6:
            route = DATA['routes'].get(parts[3].lower())
            if route is None:
                return self.send(404, 'unknown route')
            if 'status' in route:
                return self.send(route['status'], 'route unavailable')
            if version(parts[5]) < version(DATA['version']):
                answer = {'errorcode': '20', 'downloadURL': DATA['downloadURL']}
            elif route.get('members'):
                answer = {'errorcode': '10'}
            else:
                answer = {'name': route['name']}
                if 'routetrack' in route:
                    answer['routetrack'] = route['routetrack']
                if route.get('staticimage'):
                    answer['staticimage'] = 'http://%s/staticimage/%s.png' % (self.headers['Host'], parts[3].lower())
            return self.send(200, json.dumps(answer), 'application/json')
        # /download/downloadroute/key/<key>/format/<extension>/origin/connectorwindows<version string>
        if parts[:3] == ['download', 'downloadroute', 'key'] and len(parts) == 8 and parts[7].startswith('connectorwindows'):
            route = DATA['routes'].get(parts[3].lower())
            if route is None or not route.get('waypoints'):
                return self.send(404, 'no such route to download')
            extension, variant = parts[5], parts[7][len('connectorwindows'):]
            if extension == 'gpx' and variant in ('1.0', '1.1', '1.1beta'):
                return self.send(200, gpx(route, variant), 'application/gpx+xml')
            if variant:
                return self.send(400, 'no variant for ' + extension)
            if extension == 'itn':
                return self.send(200, itn(route))
            if extension == 'kml':
                return self.send(200, kml(route), 'application/vnd.google-earth.kml+xml')
            if extension == 'tar.gz':
                return self.send(200, tar_gz(route), 'application/gzip')
            return self.send(400, 'unknown format ' + extension)
        if parts[0] == 'staticimage' and len(parts) == 2:
            return self.send(200, blank_png(150, 110), 'image/png')
        self.send(404, 'not found')

    def do_POST(self):
        form = parse_qs(self.rfile.read(int(self.headers['Content-Length'])).decode())
        if self.path != '/connectorapi/log/' or 'log' not in form:
            return self.send(404, 'not found')
        route = form.get('route', [''])[0]
        print('--- log of route %s ---\n%s\n--- end of log ---' % (
            route, base64.b64decode(form['log'][0]).decode('utf-8')), flush=True)
        self.send(200, 'OK')


if __name__ == '__main__':
    ThreadingHTTPServer(('127.0.0.1', PORT), Handler).serve_forever()
