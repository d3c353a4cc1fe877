#!/usr/bin/python3
# Stand-in for the Yahoo! JAPAN text-analysis web API V1 (MAService and DAService parse), not the
# real service: a small HTTP server on 127.0.0.1 at the port given as its argument.
#   python3 stubs/yahoo/server.py 8765
# GET .../MAService/V1/parse and .../DAService/V1/parse answer 401 without appid; with appid and
# sentence, Debian's mecab gives the morphemes, and DA groups them the same way as the CaboCha
# stand-in (bunsetsu.py).
import os
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlparse
from xml.sax.saxutils import escape
sys.path.insert(0, os.path.join(os.path.dirname(os.path.abspath(__file__)), '..'))
import bunsetsu

DICDIR = '/var/lib/mecab/dic/ipadic-utf8'


def hiragana(text):
    return ''.join(chr(ord(c) - 0x60) if 'ァ' <= c <= 'ヶ' else c for c in text)


def morpheme(surface, features):
    """(surface, reading, base form, feature text): POS, conjugation type or sub-POS, conjugation
    form, surface, reading in hiragana, base form."""
    f = (features.split(',') + ['*'] * 9)[:9]
    base = surface if f[6] == '*' else f[6]
    reading = hiragana(surface if f[7] == '*' else f[7])
    feature = ','.join([f[0], f[4] if f[4] != '*' else f[1], f[5], surface, reading, base])
    return surface, reading, base, feature


def result(service, body):
    return ('<?xml version="1.0" encoding="UTF-8"?>\n<ResultSet xmlns="urn:yahoo:jp:jlp" '
            'schemaLocation="urn:yahoo:jp:jlp %s/V1/parseResponse.xsd">%s</ResultSet>\n' % (service, body))


def ma(words):
    items = ''.join('<word>%s</word>' % escape(morpheme(*w)[3]) for w in words)
    return result('MAService', '<ma_result><total_count>%d</total_count><filtered_count>%d</filtered_count>'
                  '<word_list>%s</word_list></ma_result>' % (len(words), len(words), items))


def da(words):
    chunks = bunsetsu.chunk([tuple(f.split(',')[:2]) for _, f in words], bunsetsu.IPADIC)
    body = ''
    for index, (chunk, head) in enumerate(zip(chunks, bunsetsu.heads(len(chunks)))):
        items = ''.join('<Morphem><Surface>%s</Surface><Reading>%s</Reading><Baseform>%s</Baseform>'
                        '<Feature>%s</Feature></Morphem>' % tuple(escape(x) for x in morpheme(*words[i]))
                        for i in chunk)
        body += '<Chunk><Id>%d</Id><Dependency>%d</Dependency><MorphemList>%s</MorphemList></Chunk>' % (
            index, head, items)
    return result('DAService', '<Result><ChunkList>%s</ChunkList></Result>' % body)


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlparse(self.path)
        query = parse_qs(url.query)
        service = ma if url.path.endswith('/MAService/V1/parse') else da if url.path.endswith('/DAService/V1/parse') else None
        if service is None:
            return self.send_error(404)
        if not query.get('appid'):
            return self.send_error(401)
        if not query.get('sentence'):
            return self.send_error(400)
        words = [w for s in bunsetsu.mecab(query['sentence'][0], DICDIR) for w in s]
        body = service(words).encode('utf-8')
        self.send_response(200)
        self.send_header('Content-Type', 'text/xml; charset=utf-8')
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, format, *args):
        pass


if __name__ == '__main__':
    ThreadingHTTPServer(('127.0.0.1', int(sys.argv[1])), Handler).serve_forever()
