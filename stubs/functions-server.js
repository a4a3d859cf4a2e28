// Stand-in for the cloud function "stat": the number of calls for each cd_app.
const http = require('http');
const calls = new Map();
const port = process.env.FUNCTIONS_PORT || 5001;

http.createServer((req, res) => {
  let body = '';
  req.on('data', chunk => body += chunk);
  req.on('end', () => {
    const send = (status, answer) => {
      res.writeHead(status, { 'Content-Type': 'application/json' });
      res.end(JSON.stringify(answer));
    };
    let data;
    try { data = JSON.parse(body).data; } catch { }
    if (req.url !== '/stat') return send(404, { error: { status: 'NOT_FOUND', message: 'no function at ' + req.url } });
    if (typeof data?.cd_app !== 'string') return send(400, { error: { status: 'INVALID_ARGUMENT', message: 'cd_app is missing' } });
    calls.set(data.cd_app, (calls.get(data.cd_app) || 0) + 1);
    send(200, { result: String(calls.get(data.cd_app)) });
  });
}).listen(port, '127.0.0.1', () => console.log('functions server on port ' + port));
