// Stand-in for the game's three outside servers: its socket.io server, the Parse backend with its cloud code, and Facebook's Graph API.
'use strict';
const http = require('http'), fs = require('fs'), path = require('path'), crypto = require('crypto');
const { Server } = require('socket.io');

const port = Number(process.argv[2] || 1002);
const maxPlayer = Number(process.env.MAX_PLAYER || 2), minVersion = Number(process.env.MIN_VERSION || 0);
const read = f => fs.readFileSync(path.join(__dirname, f));
const users = JSON.parse(read('users.json'));
const files = { 'blank.png': { type: 'image/png', data: read('blank.png') } };
const classes = {}; // class name -> rows
const feeds = {}; // Facebook user id -> posts
let session = 0, lastTime = 0;

// ---- Parse backend ----
class ParseError extends Error { constructor(code, message) { super(message); this.code = code; } }

function create(cls, fields) {
  lastTime = Math.max(Date.now(), lastTime + 1); // strictly increasing, so ordering by createdAt is stable
  const now = new Date(lastTime).toISOString();
  const row = { ...fields, objectId: crypto.randomBytes(5).toString('hex'), createdAt: now, updatedAt: now };
  (classes[cls] = classes[cls] || []).push(row);
  const answer = { objectId: row.objectId, createdAt: now };
  if (cls === 'Queue') // a queue row's place among the rows of its session, from 1
    row.index = answer.index = classes.Queue.filter(r => r.session === row.session).length;
  return answer;
}

const same = (a, b) => JSON.stringify(a) === JSON.stringify(b);
const matches = (row, where) => Object.entries(where).every(([key, want]) =>
  key === '$or' ? want.some(w => matches(row, w))
    : want && typeof want === 'object' && '$in' in want ? want.$in.some(v => same(row[key], v))
    : same(row[key], want));

function find(cls, params) {
  let rows = (classes[cls] || []).filter(r => matches(r, JSON.parse(params.get('where') || '{}')));
  for (const order of (params.get('order') || '').split(',').filter(Boolean).reverse()) {
    const desc = order.startsWith('-'), key = desc ? order.slice(1) : order;
    rows = [...rows].sort((a, b) => (a[key] < b[key] ? -1 : a[key] > b[key] ? 1 : 0) * (desc ? -1 : 1));
  }
  return rows.slice(0, Number(params.get('limit') || 100));
}

const unread = p => (classes.ChatHistory || []).filter(r => r.channel === p.channel && r.sender === p.sender && r.read === false);
const cloud = {
  checkVersion: p => {
    if (Number(p.version) < minVersion) throw new ParseError(141, `version ${p.version} is below ${minVersion}`);
    return p.version;
  },
  getSession: () => session,
  updateSession: () => ++session,
  getMaxPlayer: () => maxPlayer,
  readMessage: p => {
    const rows = unread(p);
    rows.forEach(r => Object.assign(r, { read: true, updatedAt: new Date().toISOString() }));
    return rows.length;
  },
  getNotificationCount: p => unread(p).length,
};

// Parse Files are stored by name; their url is made from the address the client used.
const withUrls = (value, base) => JSON.parse(JSON.stringify(value), (k, v) =>
  v && v.__type === 'File' ? { ...v, url: `${base}/parse/files/${encodeURIComponent(v.name)}` } : v);

function parse(req, url, body, send) {
  const [, , kind, name, id] = url.pathname.split('/').map(decodeURIComponent);
  const base = `http://${req.headers.host}`, json = () => (body.length ? JSON.parse(body) : {});
  if (kind === 'classes' && req.method === 'POST' && !id) return send(201, create(name, json()));
  if (kind === 'classes' && req.method === 'PUT' && id) {
    const row = (classes[name] || []).find(r => r.objectId === id);
    if (!row) throw new ParseError(101, 'Object not found.');
    Object.assign(row, json(), { objectId: id, createdAt: row.createdAt, updatedAt: new Date().toISOString() });
    return send(200, { updatedAt: row.updatedAt });
  }
  if (kind === 'classes' && req.method === 'GET' && !id) return send(200, withUrls({ results: find(name, url.searchParams) }, base));
  if (kind === 'files' && req.method === 'POST') {
    files[name] = { type: req.headers['content-type'] || 'application/octet-stream', data: body };
    return send(201, withUrls({ __type: 'File', name }, base));
  }
  if (kind === 'files' && req.method === 'GET' && files[name]) return send(200, files[name].data, files[name].type);
  if (kind === 'functions' && req.method === 'POST') {
    if (!cloud[name]) throw new ParseError(141, `Invalid function: "${name}"`);
    return send(200, { result: cloud[name](json()) });
  }
  send(404, { code: 101, error: `no route ${req.method} ${url.pathname}` });
}

// ---- Facebook Graph API ----
const profile = u => ({ id: u.id, first_name: u.first_name, last_name: u.last_name, name: `${u.first_name} ${u.last_name}` });

function graph(req, url, body, send) {
  const [id, edge] = url.pathname.split('/').filter(Boolean);
  const user = users.find(u => u.id === id);
  if (!user) return send(404, { error: { message: `Unsupported request: unknown object ${id}`, type: 'GraphMethodException', code: 100 } });
  if (!edge && req.method === 'GET') return send(200, profile(user));
  if (edge === 'friends' && req.method === 'GET')
    return send(200, { data: user.friends.map(f => users.find(u => u.id === f)).filter(Boolean).map(profile) });
  if (edge === 'picture' && req.method === 'GET') {
    if (url.searchParams.get('redirect') !== 'false') return send(200, files['blank.png'].data, 'image/png');
    url.searchParams.delete('redirect');
    return send(200, { data: { url: url.href, is_silhouette: true } });
  }
  if (edge === 'feed' && req.method === 'POST') {
    const form = /json/.test(req.headers['content-type'] || '') ? JSON.parse(body) : Object.fromEntries(new URLSearchParams(body.toString()));
    const post = { ...Object.fromEntries(url.searchParams), ...form, id: `${id}_${((feeds[id] = feeds[id] || []).length + 1)}` };
    feeds[id].push(post);
    console.log(`graph: ${profile(user).name} posted ${JSON.stringify(post.message || post.link || '')}`);
    return send(200, { id: post.id });
  }
  send(404, { error: { message: `Unknown path components: /${edge}`, type: 'OAuthException', code: 2500 } });
}

// ---- HTTP ----
const server = http.createServer((req, res) => {
  const chunks = [];
  req.on('data', c => chunks.push(c));
  req.on('end', () => {
    // A proxied request names its absolute URL in the request line; a direct one only its path.
    const url = new URL(req.url, `http://${req.headers.host}`);
    const send = (status, data, type = 'application/json') => {
      res.writeHead(status, { 'Content-Type': type });
      res.end(type === 'application/json' ? JSON.stringify(data) : data);
    };
    try {
      if (url.hostname === 'graph.facebook.com') graph(req, url, Buffer.concat(chunks), send);
      else if (url.pathname.startsWith('/parse/')) parse(req, url, Buffer.concat(chunks), send);
      else send(404, { error: `no route ${req.method} ${url.pathname}` });
    } catch (e) {
      send(e instanceof ParseError ? 400 : 500, { code: e.code || 1, error: e.message });
    }
  });
});

// ---- the game's socket relay ----
const io = new Server(server);
let host = null, hostStatus = null;
const phones = () => [...io.sockets.sockets.values()].filter(s => s !== host);

io.on('connection', socket => {
  socket.on('adduser', d => {
    socket.data.uid = d.uid;
    console.log(`socket: adduser ${d.uid}`);
    if (d.uid === 'Host') host = socket;
    else if (host) host.emit('addUserToHost', { uid: d.uid, username: d.username, picurl: d.picurl, carid: d.carid });
  });
  const toHost = (from, to) => socket.on(from, d => host && host.emit(to, d));
  const toPhones = (from, to) => socket.on(from, d => phones().forEach(s => s.emit(to, d)));
  toHost('clientaction', 'hostaction');
  toHost('clientsentplaynow', 'hostplaynow');
  toHost('clientselectrace', 'hostselectrace');
  toPhones('clientselectrace', 'hostselectrace');
  toPhones('broadcastchangescene', 'changescene');
  toPhones('hostshowselectrace', 'clientshowselectrace');
  toPhones('hostforceclientleave', 'clientforceleave');
  toPhones('broadcastgameover', 'clientgameover');
  toPhones('broadcastscore', 'clientscore');
  toPhones('hostsenditemid', 'clientrecieveitemid');
  socket.on('hostsetstatus', d => { hostStatus = d.status; console.log(`socket: host status ${hostStatus}`); });
  // The socket test panels.
  socket.on('beep', () => socket.emit('boop', { this: socket.id }));
  socket.on('exe', d => typeof d === 'string' ? io.emit(d, { this: socket.id }) : io.emit('server', { ...d, this: socket.id }));
  socket.on('disconnect', () => {
    if (socket === host) host = null;
    if (socket.data.uid === undefined) return;
    console.log(`socket: ${socket.data.uid} left`);
    socket.broadcast.emit('someoneleave', { uid: socket.data.uid });
  });
});

const seed = JSON.parse(read('seed.json'));
for (const cls in seed) seed[cls].forEach(row => create(cls, row));
server.listen(port, '127.0.0.1', () => console.log(`listening on http://127.0.0.1:${server.address().port}`));
