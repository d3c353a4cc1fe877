# Shared part of the CaboCha, KNP and Yahoo! DA stand-ins (not the real parsers): runs Debian's
# mecab, groups morphemes into bunsetsu and gives each bunsetsu a head by one simple rule.
import os
import subprocess
import sys

# Part-of-speech names that join the open bunsetsu, and those that join the next word.
IPADIC = {'join_pos': ('助詞', '助動詞', '記号'), 'join_sub': ('接尾', '非自立'), 'prefix': ('接頭詞', '括弧開')}
JUMAN = {'join_pos': ('助詞', '助動詞', '判定詞', '接尾辞', '特殊'), 'join_sub': (), 'prefix': ('接頭辞', '括弧始')}


def option(args, name, default=None):
    """The value after an option such as -r, or default."""
    return args[args.index(name) + 1] if name in args[:-1] else default


def read_rc(script, args):
    """Reads the -r rc file (a Windows-style path relative to the program's own folder) as
    key = value lines."""
    path = option(args, '-r')
    settings = {}
    if path is None:
        return settings
    path = os.path.join(os.path.dirname(os.path.abspath(script)), path.replace('\\', '/'))
    with open(path, encoding='utf-8') as rc:
        for line in rc:
            if '=' in line and not line.lstrip().startswith(';'):
                key, value = line.split('=', 1)
                settings[key.strip()] = value.strip()
    return settings


def mecab(text, dicdir):
    """Debian's mecab output for text: a list of sentences, each a list of (surface, features)."""
    out = subprocess.run(['mecab', '-d', dicdir], input=text.replace('\r', '').encode('utf-8'),
                         stdout=subprocess.PIPE, check=True).stdout.decode('utf-8')
    sentences, words = [], []
    for line in out.split('\n'):
        if line == 'EOS':
            sentences.append(words)
            words = []
        elif '\t' in line:
            surface, features = line.split('\t', 1)
            words.append((surface, features))
    return sentences


def chunk(poses, names):
    """Groups morphemes, given as (POS, sub-POS) pairs, into bunsetsu: lists of indexes. A content
    word opens a bunsetsu; particles, auxiliaries, suffixes, non-independent words and symbols join
    the open one; a prefix or an opening bracket joins the next word."""
    chunks, after_prefix = [], False
    for i, (pos, sub) in enumerate(poses):
        prefix = pos in names['prefix'] or sub in names['prefix']
        joins = (pos in names['join_pos'] or sub in names['join_sub']) and not prefix
        if not chunks or not (joins or after_prefix):
            chunks.append([i])
        else:
            chunks[-1].append(i)
        after_prefix = prefix
    return chunks


def heads(count):
    """Each bunsetsu depends on the next one; the last has no head (-1)."""
    return [i + 1 if i + 1 < count else -1 for i in range(count)]


def stdin_text():
    return sys.stdin.buffer.read().decode('utf-8')


def stdout_write(text):
    sys.stdout.buffer.write(text.encode('utf-8'))
