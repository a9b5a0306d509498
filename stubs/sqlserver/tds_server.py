#!/usr/bin/env python3
"""Stand-in for Microsoft SQL Server, for running belrafen.BLC and belrafen.Utilities on Linux.

Not SQL Server: a small TDS 7.4 server, Python standard library only, that answers the
statements and procedures this project sends, with results computed from its data folder:

  DATA/server.json            {"productversion": "...", "edition": "...",
                               "logins": {"sa": {"password": "...", "principal_id": 1, "roles": ["sysadmin"]}}}
  DATA/<db>/database.json     {"database_id": 5, "recovery_model": "FULL"}   (one folder a database)
  DATA/<db>/<table>.json      {"columns": [["name", "nvarchar"], ...], "rows": [[...], ...]}

BACKUP writes a database's folder into the backup file (a zip), RESTORE puts it back.
Usage: tds_server.py --port PORT --data DATA   (listens on 127.0.0.1 only)
"""
import argparse, datetime, decimal, json, os, re, shutil, socket, socketserver, struct, threading, uuid, zipfile

COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])
PACKET = 4096
LOCK = threading.RLock()
SESSIONS = {}   # spid -> Session
DEVICES = {}    # logical name -> physical path
DATA = "."


class SqlError(Exception):
    def __init__(self, *errors):
        self.errors = errors   # (number, class, text)


def ucs2(s):
    return s.encode("utf-16-le")


def b_varchar(s):
    return bytes([len(s)]) + ucs2(s)


def us_varchar(s):
    return struct.pack("<H", len(s)) + ucs2(s)


# ---------------------------------------------------------------- data folder
def server_info():
    with open(os.path.join(DATA, "server.json"), encoding="utf-8") as f:
        return json.load(f)


def db_dir(name):
    for entry in os.listdir(DATA):
        if entry.lower() == name.lower() and os.path.isfile(os.path.join(DATA, entry, "database.json")):
            return os.path.join(DATA, entry)
    return None


def databases():
    out = []
    for entry in sorted(os.listdir(DATA)):
        path = os.path.join(DATA, entry, "database.json")
        if os.path.isfile(path):
            with open(path, encoding="utf-8") as f:
                out.append((entry, json.load(f)))
    return out


def db_info(name):
    d = db_dir(name)
    if d is None:
        raise SqlError((911, 16, "Database '%s' does not exist. Make sure that the name is entered correctly." % name))
    with open(os.path.join(d, "database.json"), encoding="utf-8") as f:
        return d, json.load(f)


def tables(db):
    d, _ = db_info(db)
    return sorted(f[:-5] for f in os.listdir(d) if f.endswith(".json") and f != "database.json")


def read_table(db, table):
    d, _ = db_info(db)
    path = os.path.join(d, table + ".json")
    if not os.path.isfile(path):
        raise SqlError((208, 16, "Invalid object name '%s'." % table))
    with open(path, encoding="utf-8") as f:
        return json.load(f)


def host_path(path):
    return path.replace("\\", "/") if os.sep == "/" else path


# ---------------------------------------------------------------- types (server -> client)
def type_info(t):
    t = t.lower()
    if t in ("int", "bigint", "smallint", "tinyint"):
        return bytes([0x26, {"int": 4, "bigint": 8, "smallint": 2, "tinyint": 1}[t]])
    if t == "bit":
        return bytes([0x68, 1])
    if t in ("float", "real"):
        return bytes([0x6D, 8 if t == "float" else 4])
    if t == "datetime":
        return bytes([0x6F, 8])
    if t == "datetimeoffset":
        return bytes([0x2B, 7])
    if t == "uniqueidentifier":
        return bytes([0x24, 16])
    if t == "varbinary":
        return bytes([0xA5]) + struct.pack("<H", 8000)
    m = re.match(r"decimal\((\d+),\s*(\d+)\)$", t)
    if m:
        return bytes([0x6A, 17, int(m.group(1)), int(m.group(2))])
    m = re.match(r"nchar\((\d+)\)$", t)
    if m:
        return bytes([0xEF]) + struct.pack("<H", 2 * int(m.group(1))) + COLLATION
    return bytes([0xE7]) + struct.pack("<H", 8000) + COLLATION   # nvarchar


def type_value(t, v):
    t = t.lower()
    if t in ("int", "bigint", "smallint", "tinyint"):
        n = {"int": 4, "bigint": 8, "smallint": 2, "tinyint": 1}[t]
        return b"\0" if v is None else bytes([n]) + int(v).to_bytes(n, "little", signed=(t != "tinyint"))
    if t == "bit":
        return b"\0" if v is None else bytes([1, 1 if v in (True, 1, "1", "True", "true") else 0])
    if t in ("float", "real"):
        return b"\0" if v is None else (b"\x08" + struct.pack("<d", float(v)) if t == "float" else b"\x04" + struct.pack("<f", float(v)))
    if t == "datetime":
        if v is None:
            return b"\0"
        dt = datetime.datetime.fromisoformat(v)
        delta = dt - datetime.datetime(1900, 1, 1)
        ticks = round((delta.seconds + delta.microseconds / 1e6) * 300)
        return b"\x08" + struct.pack("<iI", delta.days, ticks)
    if t == "datetimeoffset":
        if v is None:
            return b"\0"
        dt = datetime.datetime.fromisoformat(v)
        utc = (dt - dt.utcoffset()).replace(tzinfo=None)
        midnight = utc.replace(hour=0, minute=0, second=0, microsecond=0)
        units = ((utc - midnight).seconds * 10 ** 7) + (utc - midnight).microseconds * 10
        days = (utc.date() - datetime.date(1, 1, 1)).days
        return b"\x0a" + units.to_bytes(5, "little") + days.to_bytes(3, "little") + struct.pack("<h", int(dt.utcoffset().total_seconds() // 60))
    if t == "uniqueidentifier":
        return b"\0" if v is None else b"\x10" + uuid.UUID(v).bytes_le
    if t == "varbinary":
        return b"\xff\xff" if v is None else struct.pack("<H", len(bytes.fromhex(v))) + bytes.fromhex(v)
    m = re.match(r"decimal\((\d+),\s*(\d+)\)$", t)
    if m:
        if v is None:
            return b"\0"
        unscaled = int(decimal.Decimal(str(v)).scaleb(int(m.group(2))).to_integral_value())
        return bytes([17, 1 if unscaled >= 0 else 0]) + abs(unscaled).to_bytes(16, "little")
    if v is None:
        return b"\xff\xff"
    m = re.match(r"nchar\((\d+)\)$", t)
    s = str(v).ljust(int(m.group(1))) if m else str(v)
    return struct.pack("<H", 2 * len(s)) + ucs2(s)


def result_set(columns, rows):
    out = bytearray(b"\x81" + struct.pack("<H", len(columns)))
    for name, t in columns:
        out += struct.pack("<IH", 0, 0x0001) + type_info(t) + b_varchar(name)
    for row in rows:
        out += b"\xd1" + b"".join(type_value(t, v) for (_, t), v in zip(columns, row))
    return bytes(out)


def done(token, status, count=0):
    return bytes([token]) + struct.pack("<HHQ", status, 0xC1, count)


def message(token, number, cls, text, state=1):
    body = struct.pack("<iBB", number, state, cls) + us_varchar(text) + b_varchar("BELRAFEN-STUB") + b_varchar("") + struct.pack("<i", 1)
    return bytes([token]) + struct.pack("<H", len(body)) + body


# ---------------------------------------------------------------- values (client -> server)
class Reader:
    def __init__(self, data, pos=0):
        self.data, self.pos = data, pos

    def take(self, n):
        b = self.data[self.pos:self.pos + n]
        self.pos += n
        return b

    def u8(self):
        return self.take(1)[0]

    def u16(self):
        return struct.unpack("<H", self.take(2))[0]

    def u32(self):
        return struct.unpack("<I", self.take(4))[0]

    def text(self, chars):
        return self.take(2 * chars).decode("utf-16-le")

    def plp(self):
        total = struct.unpack("<Q", self.take(8))[0]
        if total == 0xFFFFFFFFFFFFFFFF:
            return None
        out = bytearray()
        while True:
            n = self.u32()
            if n == 0:
                return bytes(out)
            out += self.take(n)


def read_param_value(r):
    t = r.u8()
    if t in (0x26, 0x68, 0x6D, 0x6E, 0x6F, 0x24):       # INTN BITN FLTN MONEYN DATETIMN GUIDN
        r.u8()
        raw = r.take(r.u8())
        if not raw:
            return None
        if t == 0x26:
            return int.from_bytes(raw, "little", signed=True)
        if t == 0x68:
            return raw[0] != 0
        if t == 0x6D:
            return struct.unpack("<d" if len(raw) == 8 else "<f", raw)[0]
        if t == 0x24:
            return str(uuid.UUID(bytes_le=raw))
        return raw
    if t in (0x6A, 0x6C):                                # DECIMALN NUMERICN
        r.take(3)
        raw = r.take(r.u8())
        if not raw:
            return None
        value = decimal.Decimal(int.from_bytes(raw[1:], "little"))
        return value if raw[0] else -value
    if t == 0x28:                                        # DATEN
        return r.take(r.u8()) or None
    if t in (0x29, 0x2A, 0x2B):                          # TIMEN DATETIME2N DATETIMEOFFSETN
        r.u8()
        return r.take(r.u8()) or None
    if t in (0xE7, 0xEF, 0xA7, 0xAF, 0xA5, 0xAD):        # (N)(VAR)CHAR, VARBINARY, BINARY
        maxlen = r.u16()
        if t in (0xE7, 0xEF, 0xA7, 0xAF):
            r.take(5)
        if maxlen == 0xFFFF:
            raw = r.plp()
        else:
            n = r.u16()
            raw = None if n == 0xFFFF else r.take(n)
        if raw is None:
            return None
        if t in (0xE7, 0xEF):
            return raw.decode("utf-16-le")
        if t in (0xA7, 0xAF):
            return raw.decode("latin-1")
        return raw
    raise SqlError((8016, 16, "The incoming tabular data stream (TDS) remote procedure call (RPC) protocol stream is incorrect. Parameter type 0x%02X is not supported here." % t))


def read_rpc(body):
    r = Reader(body)
    r.take(struct.unpack("<I", body[:4])[0])              # ALL_HEADERS
    n = r.u16()
    name = "sp_executesql" if n == 0xFFFF and r.u16() == 10 else (None if n == 0xFFFF else r.text(n))
    r.u16()                                               # option flags
    params = []
    while r.pos < len(body) and body[r.pos] not in (0x80, 0xFF, 0xFE):
        pname = r.text(r.u8())
        status = r.u8()
        params.append((pname, status, read_param_value(r)))
    return name, params


# ---------------------------------------------------------------- sessions
class Session:
    def __init__(self, handler):
        self.handler, self.spid, self.db, self.login_db, self.host, self.login = handler, 0, "master", "master", "", ""


class Handler(socketserver.BaseRequestHandler):
    def read_message(self):
        data, first_status = bytearray(), None
        while True:
            header = self.recv_exact(8)
            if header is None:
                return None, None, None
            ptype, status, length = header[0], header[1], struct.unpack(">H", header[2:4])[0]
            if first_status is None:
                first_status = status
            body = self.recv_exact(length - 8)
            if body is None:
                return None, None, None
            data += body
            if status & 0x01:
                return ptype, first_status, bytes(data)

    def recv_exact(self, n):
        buf = bytearray()
        while len(buf) < n:
            try:
                chunk = self.request.recv(n - len(buf))
            except OSError:
                return None
            if not chunk:
                return None
            buf += chunk
        return bytes(buf)

    def send(self, payload):
        size = PACKET - 8
        chunks = [payload[i:i + size] for i in range(0, len(payload), size)] or [b""]
        for i, chunk in enumerate(chunks):
            last = i == len(chunks) - 1
            header = struct.pack(">BBHHBB", 0x04, 0x01 if last else 0x00, len(chunk) + 8, self.session.spid, (i + 1) % 256, 0)
            self.request.sendall(header + chunk)

    def handle(self):
        self.session = Session(self)
        try:
            while True:
                ptype, status, body = self.read_message()
                if ptype is None:
                    return
                if ptype == 0x12:
                    self.send(prelogin_response())
                elif ptype == 0x10:
                    if not self.login(body):
                        return
                elif ptype == 0x06:
                    self.send(done(0xFD, 0x0020))
                elif ptype in (0x01, 0x03):
                    if status & 0x08:
                        self.session.db = self.session.login_db
                    self.send(self.execute(ptype, body))
                else:
                    self.send(message(0xAA, 4002, 16, "The incoming tabular data stream (TDS) protocol stream is incorrect.") + done(0xFD, 0x02))
        finally:
            with LOCK:
                if SESSIONS.get(self.session.spid) is self.session:
                    del SESSIONS[self.session.spid]

    def login(self, body):
        fields = [struct.unpack("<HH", body[36 + 4 * i:40 + 4 * i]) for i in range(9)]
        get = lambda i: body[fields[i][0]:fields[i][0] + 2 * fields[i][1]]
        host, user = get(0).decode("utf-16-le"), get(1).decode("utf-16-le")
        password = bytes((((b ^ 0xA5) & 0x0F) << 4) | ((b ^ 0xA5) >> 4) for b in get(2)).decode("utf-16-le")
        database = get(8).decode("utf-16-le") or "master"
        login = server_info()["logins"].get(user)
        if login is None or login["password"] != password:
            self.send(message(0xAA, 18456, 14, "Login failed for user '%s'." % user) + done(0xFD, 0x02))
            return False
        if db_dir(database) is None:
            self.send(message(0xAA, 4060, 11, 'Cannot open database "%s" requested by the login. The login failed.' % database)
                      + message(0xAA, 18456, 14, "Login failed for user '%s'." % user) + done(0xFD, 0x02))
            return False
        with LOCK:
            spid = 51
            while spid in SESSIONS:
                spid += 1
            self.session.spid, self.session.host, self.session.login = spid, host, user
            self.session.db = self.session.login_db = os.path.basename(db_dir(database))
            SESSIONS[spid] = self.session
        env = lambda kind, new, old="": bytes([kind]) + b_varchar(new) + b_varchar(old)
        payload = bytearray()
        for item in (env(1, self.session.db, "master"), bytes([7, 5]) + COLLATION + b"\0", env(4, str(PACKET), str(PACKET))):
            payload += b"\xe3" + struct.pack("<H", len(item)) + item
        name = "Microsoft SQL Server"
        ack = b"\x01" + bytes([0x74, 0x00, 0x00, 0x04]) + b_varchar(name) + bytes([13, 0, 0x13, 0xA2])
        payload += b"\xad" + struct.pack("<H", len(ack)) + ack
        if len(body) > 27 and body[27] & 0x10:              # fExtension: acknowledge no features
            payload += b"\xae\xff"
        self.send(bytes(payload) + done(0xFD, 0))
        return True

    def execute(self, ptype, body):
        try:
            if ptype == 0x01:
                skip = struct.unpack("<I", body[:4])[0]
                sql = body[skip:].decode("utf-16-le")
                out, count = run_sql(self.session, sql, {})
                return out + done(0xFD, 0x0010, count)
            name, params = read_rpc(body)
            values = {p[0].lower(): p[2] for p in params}
            if name.lower() == "sp_executesql":
                sql = params[0][2]
                named = {p[0].lower(): p[2] for p in params[2:]}
                out, count = run_sql(self.session, sql, named)
                return out + done(0xFF, 0x0011, count) + b"\x79" + struct.pack("<i", 0) + done(0xFE, 0)
            out, returns = run_procedure(self.session, name, values, params)
            return out + b"\x79" + struct.pack("<i", 0) + returns + done(0xFE, 0)
        except SqlError as e:
            out = b"".join(message(0xAA, n, c, t) for n, c, t in e.errors)
            return out + done(0xFD if ptype == 0x01 else 0xFE, 0x02)


def prelogin_response():
    options = [(0x00, bytes([13, 0, 0x13, 0xA2, 0, 0])), (0x01, b"\x02"), (0x02, b"\x00"), (0x03, b""), (0x04, b"\x00")]
    offset = 5 * len(options) + 1
    head, data = bytearray(), bytearray()
    for token, value in options:
        head += struct.pack(">BHH", token, offset + len(data), len(value))
        data += value
    return bytes(head) + b"\xff" + bytes(data)


# ---------------------------------------------------------------- statements
def norm(sql):
    return re.sub(r"\s+", " ", sql).strip().rstrip(";")


def param(values, name):
    key = name.lower()
    if key not in values:
        raise SqlError((137, 15, 'Must declare the scalar variable "%s".' % name))
    return values[key]


def like(pattern, value):
    regex = "".join(".*" if c == "%" else "." if c == "_" else re.escape(c) for c in pattern)
    return re.fullmatch(regex, value, re.S) is not None


def run_sql(session, sql, values):
    s = norm(sql)
    m = re.fullmatch(r"SELECT database_id AS (\w+), name AS (\w+), recovery_model_desc AS (\w+) FROM sys\.databases "
                     r"WHERE UPPER\(name\) LIKE (@\w+) OR UPPER\(name\) LIKE (@\w+) ORDER BY UPPER\(name\)", s, re.I)
    if m:
        p1, p2 = param(values, m.group(4)), param(values, m.group(5))
        rows = [[info["database_id"], name, info.get("recovery_model", "FULL")] for name, info in databases()
                if like(p1, name.upper()) or like(p2, name.upper())]
        rows.sort(key=lambda row: row[1].upper())
        return result_set([(m.group(1), "int"), (m.group(2), "nvarchar"), (m.group(3), "nvarchar")], rows), len(rows)
    if re.fullmatch(r"SELECT SERVERPROPERTY ?\('\w+'\) AS \w+(, ?SERVERPROPERTY ?\('\w+'\) AS \w+)*", s, re.I):
        props = re.findall(r"SERVERPROPERTY ?\('(\w+)'\) AS (\w+)", s, re.I)
        info = {k.lower(): v for k, v in server_info().items()}
        return result_set([(alias, "nvarchar") for _, alias in props], [[info.get(p.lower()) for p, _ in props]]), 1
    m = re.fullmatch(r"BACKUP (DATABASE|LOG) (@\w+|\[.+\]) TO DISK = (@\w+|N?'.*') WITH STATS=1(, COMPRESSION)?", s, re.I)
    if m:
        return backup(session, m.group(1).upper(), value_of(values, m.group(2)), value_of(values, m.group(3))), 0
    if re.fullmatch(r"SELECT name FROM sys\.tables", s, re.I):
        rows = [[t] for t in tables(session.db)]
        return result_set([("name", "nvarchar")], rows), len(rows)
    m = re.fullmatch(r"ALTER INDEX ALL ON \[(.+)\] REBUILD", s, re.I)
    if m:
        table = m.group(1).replace("]]", "]")
        read_table(session.db, table)
        return b"", 0
    m = re.fullmatch(r"SELECT MAX\(ini_type\) AS ini_type, MAX\(ini_entry\) AS ini_entry, CAST\(ini_variable AS nvarchar\(MAX\)\) AS ini_variable "
                     r"FROM ini_application WHERE ini_entry IN \((.*)\) GROUP BY CAST\(ini_variable AS nvarchar\(MAX\)\)", s, re.I)
    if m:
        entries = [param(values, p.strip()) for p in m.group(1).split(",") if p.strip()]
        table = read_table(session.db, "ini_application")
        cols = [c[0] for c in table["columns"]]
        groups = {}
        for row in table["rows"]:
            rec = dict(zip(cols, row))
            if rec["ini_entry"] in entries:
                g = groups.setdefault(rec["ini_variable"], [rec["ini_type"], rec["ini_entry"]])
                g[0], g[1] = max(g[0], rec["ini_type"]), max(g[1], rec["ini_entry"])
        rows = [[g[0], g[1], var] for var, g in groups.items()]
        return result_set([("ini_type", "nvarchar"), ("ini_entry", "nvarchar"), ("ini_variable", "nvarchar")], rows), len(rows)
    m = re.fullmatch(r"SELECT rm\.member_principal_id FROM sys\.server_role_members AS rm INNER JOIN sys\.server_principals AS p "
                     r"ON rm\.member_principal_id = p\.principal_id AND p\.name = (@\w+) INNER JOIN sys\.server_principals AS r "
                     r"ON rm\.role_principal_id = r\.principal_id AND r\.name = (@\w+)", s, re.I)
    if m:
        login = server_info()["logins"].get(param(values, m.group(1)))
        role = param(values, m.group(2))
        rows = [[login["principal_id"]] for r in login.get("roles", []) if r == role] if login else []
        return result_set([("member_principal_id", "int")], rows), len(rows)
    m = re.fullmatch(r"SELECT p\.spid FROM sys\.sysprocesses AS p INNER JOIN sys\.sysdatabases AS d ON p\.dbid = d\.dbid "
                     r"AND d\.name = (@\w+) WHERE p\.hostname != ''", s, re.I)
    if m:
        name = param(values, m.group(1))
        with LOCK:
            rows = [[spid] for spid, ses in sorted(SESSIONS.items()) if ses.db.lower() == str(name).lower() and ses.host != ""]
        return result_set([("spid", "smallint")], rows), len(rows)
    m = re.fullmatch(r"KILL (\d+)", s, re.I)
    if m:
        return kill(session, int(m.group(1))), 0
    m = re.fullmatch(r"RESTORE DATABASE \[(.+)\] FROM DISK = N'(.*)' WITH FILE=1, NOUNLOAD, REPLACE, STATS=1", s, re.I)
    if m:
        return restore(session, m.group(1).replace("]]", "]"), m.group(2).replace("''", "'")), 0
    m = re.fullmatch(r"SELECT \* FROM \[?(\w+)\]?", s, re.I)
    if m:
        table = read_table(session.db, m.group(1))
        return result_set([tuple(c) for c in table["columns"]], table["rows"]), len(table["rows"])
    raise SqlError((102, 15, "Incorrect syntax near '%s'." % s[:40]))


def value_of(values, token):
    if token.startswith("@"):
        return param(values, token)
    if token.startswith("["):
        return token[1:-1].replace("]]", "]")
    return token.lstrip("N")[1:-1].replace("''", "'")


def progress():
    return b"".join(message(0xAB, 3211, 0, "%d パーセント処理されました。" % i, 0) for i in range(1, 101))


def backup(session, kind, name, path):
    verb = "BACKUP " + kind
    if db_dir(str(name)) is None:
        raise SqlError((911, 16, "Database '%s' does not exist. Make sure that the name is entered correctly." % name),
                       (3013, 16, "%s is terminating abnormally." % verb))
    d, info = db_info(name)
    if kind == "LOG" and info.get("recovery_model", "FULL").upper() == "SIMPLE":
        raise SqlError((4208, 16, "The statement BACKUP LOG is not allowed while the recovery model is SIMPLE. Use BACKUP DATABASE or change the recovery model using ALTER DATABASE."),
                       (3013, 16, "%s is terminating abnormally." % verb))
    target = host_path(path)
    try:
        with zipfile.ZipFile(target, "w") as z:
            z.writestr("backup.json", json.dumps({"database": os.path.basename(d), "type": kind}))
            for f in sorted(os.listdir(d)):
                z.write(os.path.join(d, f), f)
    except OSError as e:
        raise SqlError((3201, 16, "Cannot open backup device '%s'. Operating system error %d(%s)." % (path, e.errno or 0, e.strerror)),
                       (3013, 16, "%s is terminating abnormally." % verb))
    return progress() + message(0xAB, 3014, 0, "%s successfully processed." % verb, 0)


def restore(session, name, path):
    target = host_path(path)
    try:
        with zipfile.ZipFile(target) as z:
            members = {n: z.read(n) for n in z.namelist()}
    except (OSError, zipfile.BadZipFile) as e:
        raise SqlError((3201, 16, "Cannot open backup device '%s'. Operating system error %s." % (path, getattr(e, "strerror", None) or e)),
                       (3013, 16, "RESTORE DATABASE is terminating abnormally."))
    with LOCK:
        if any(s is not session and s.db.lower() == name.lower() for s in SESSIONS.values()):
            raise SqlError((3101, 16, "Exclusive access could not be obtained because the database is in use."),
                           (3013, 16, "RESTORE DATABASE is terminating abnormally."))
        d = db_dir(name) or os.path.join(DATA, name)
        if os.path.isdir(d):
            shutil.rmtree(d)
        os.makedirs(d)
        for n, content in members.items():
            if n != "backup.json" and "/" not in n and ".." not in n:
                with open(os.path.join(d, n), "wb") as f:
                    f.write(content)
    return progress() + message(0xAB, 3014, 0, "RESTORE DATABASE successfully processed.", 0)


def kill(session, spid):
    with LOCK:
        target = SESSIONS.pop(spid, None)
    if target is None:
        raise SqlError((6106, 16, "Process ID %d is not an active process ID." % spid))
    if target is session:
        SESSIONS[spid] = session
        raise SqlError((6104, 16, "Cannot use KILL to kill your own process."))
    try:
        target.handler.request.shutdown(socket.SHUT_RDWR)
    except OSError:
        pass
    return b""


def run_procedure(session, name, values, params):
    proc = name.lower().split(".")[-1]
    if proc == "xp_fileexist":
        path = host_path(str(params[0][2]))
        exists, is_dir = os.path.isfile(path), os.path.isdir(path)
        parent = os.path.isdir(os.path.dirname(path.rstrip("/")) or "/")
        outputs = [(i, p) for i, p in enumerate(params) if p[1] & 0x01]
        if outputs:
            i, (pname, _, _) = outputs[0]
            rv = b"\xac" + struct.pack("<H", i) + b_varchar(pname) + b"\x01" + struct.pack("<IH", 0, 0x0001) + type_info("int") + type_value("int", int(exists))
            return b"", rv
        cols = [("File Exists", "int"), ("File is a Directory", "int"), ("Parent Directory Exists", "int")]
        return result_set(cols, [[int(exists), int(is_dir), int(parent)]]) + done(0xFF, 0x0011, 1), b""
    if proc == "sp_addumpdevice":
        with LOCK:
            DEVICES[str(values["@logicalname"])] = str(values["@physicalname"])
        return message(0xAB, 0, 0, "Device added.", 0) + done(0xFF, 0x0001), b""
    if proc == "sp_dropdevice":
        with LOCK:
            physical = DEVICES.pop(str(values.get("@logicalname")), None)
        if physical is None:
            raise SqlError((15012, 16, "The device '%s' does not exist." % values.get("@logicalname")))
        if str(values.get("@delfile", "")).lower() == "delfile" and os.path.isfile(host_path(physical)):
            os.remove(host_path(physical))
        return message(0xAB, 0, 0, "Device dropped.", 0) + done(0xFF, 0x0001), b""
    raise SqlError((2812, 16, "Could not find stored procedure '%s'." % name))


class Server(socketserver.ThreadingTCPServer):
    daemon_threads = True
    allow_reuse_address = True


def main():
    global DATA
    ap = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    ap.add_argument("--port", type=int, required=True)
    ap.add_argument("--data", required=True)
    args = ap.parse_args()
    DATA = os.path.abspath(args.data)
    with Server(("127.0.0.1", args.port), Handler) as server:
        print("listening on 127.0.0.1:%d" % args.port, flush=True)
        server.serve_forever()


if __name__ == "__main__":
    main()
