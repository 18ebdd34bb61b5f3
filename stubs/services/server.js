// Stand-in for the HTTP services the library calls, on 127.0.0.1:8089 (Node.js, no packages):
// - the cache service (routes under /cache/, CACHE_SERVICE_URL): the service in front of the
//   shared cache that holds column layouts, connection templates and user data for the front
//   ends. It keeps what it is sent in memory and answers reads from it, always with a
//   NodeResponse {isSuccess, message, code, data}.
// - the SSO server (routes under /sso/, SSO_HOST_IP_ADDRESS): the sign-in service that knows
//   each user per application instance. It records the 2FA status it is sent and answers
//   {ResponseStatus, ResponseMessage}.
// - the scheduler API (routes under /scheduler/, NETNETADMIN_SCHEDULER_API_URL): the admin
//   scheduler service that runs a manager's user migration. It records each manager sync it is
//   asked for and answers a RestGenericResponse {ResponseStatus, ResponseObject, Messages}.
// Each service is a block of the route table below: [method, path pattern, handler]. A handler
// gets (match, body, query) and returns [http status, answer].
'use strict';
const http = require('http');

const HOST = '127.0.0.1';
const PORT = 8089;

function ok(data, message) {
  return [200, { isSuccess: true, message: message || 'Success', code: 200, data: data === undefined ? null : data }];
}
function fail(status, message) {
  return [status, { isSuccess: false, message: message, code: status, data: null }];
}
function toInt(value) {
  return /^\s*[-+]?\d+\s*$/.test(String(value)) ? parseInt(value, 10) : 0;
}

// ---- cache service ------------------------------------------------------------------------
const cache = {
  columnDetails: {},     // type -> column profile id -> [columns]
  columnTemplates: {},   // type -> column profile id -> {sColumnPreference}
  templates: {},         // template id -> {IBT, DIET, DIET_DL, ..., DynamicLinkLastModified}
  templatesByMid: {},    // manager instance id -> endpoint map
  userData: {},          // hash key -> the last value saved under it
  users: {}              // user id -> user fields
};

// FrontendType number -> the product key a template keeps its settings under.
const FRONTENDS = { 1: 'IBT', 2: 'DIET', 3: 'TWS', 4: 'CNT', 5: 'RIBBON' };
const USER_ID_FIELDS = ['UserId', 'sUserId', 'sLoginUserId', 'userId'];
const TEMPLATE_ID_FIELDS = ['sTemplateId', 'TemplateId', 'TemplateID'];

function firstField(obj, names) {
  for (const n of names) if (obj && obj[n] !== undefined && obj[n] !== null && obj[n] !== '') return String(obj[n]);
  return null;
}

// The settings a front end gets from a template: IBT as it is; the others their link ("_DL")
// variant unless the caller's links are newer than the template's.
function templateVariant(template, fe, lastUpdateTime) {
  let name = FRONTENDS[toInt(fe)] || 'IBT';
  if (name !== 'IBT') {
    const cached = toInt(template.DynamicLinkLastModified);
    if (!(lastUpdateTime && cached > 0 && toInt(lastUpdateTime) > cached)) name += '_DL';
  }
  return template[name] === undefined ? null : template[name];
}

function saveColumns(store, m, body, isList) {
  const id = body.nColumnProfileId;
  if (id === undefined || id === null || String(id) === '') return fail(400, 'nColumnProfileId is required');
  if (isList ? !Array.isArray(body.data) : (typeof body.data !== 'object' || body.data === null || Array.isArray(body.data)))
    return fail(400, isList ? 'data must be a list of columns' : 'data must be an object');
  const type = m[1] || '';
  (store[type] = store[type] || {})[String(id)] = body.data;
  return ok(null, 'Saved');
}

function readColumns(store, m) {
  const byType = store[m[2] || ''] || {};
  return byType[m[1]] === undefined ? fail(404, 'No data for column profile ' + m[1]) : ok(byType[m[1]]);
}

function updateUser(userId, fields) {
  if (!userId) return fail(400, 'UserId is required');
  const user = cache.users[userId];
  if (!user) return fail(404, 'User ' + userId + ' not found');
  Object.assign(user, fields);
  return ok(null, 'User ' + userId + ' updated');
}

const cacheRoutes = [
  ['POST', /^\/cache\/WAColumnDetails(?:\/([^/]+))?$/, (m, body) => saveColumns(cache.columnDetails, m, body, true)],
  ['GET', /^\/cache\/WAColumnDetails\/([^/]+)(?:\/([^/]+))?$/, (m) => readColumns(cache.columnDetails, m)],
  ['POST', /^\/cache\/WADefaultColumnTemplate(?:\/([^/]+))?$/, (m, body) => saveColumns(cache.columnTemplates, m, body, false)],
  ['GET', /^\/cache\/WADefaultColumnTemplate\/([^/]+)(?:\/([^/]+))?$/, (m) => readColumns(cache.columnTemplates, m)],

  ['POST', /^\/cache\/SyncTemplateMaster$/, (m, body) => {
    if (!body.TemplateId) return fail(400, 'TemplateId is required');
    const template = Object.assign({}, body);
    const mid = template.TemplateMasterMID;
    delete template.TemplateMasterMID;
    cache.templates[String(body.TemplateId)] = template;
    if (mid && mid.ManagerInstanceId) cache.templatesByMid[String(mid.ManagerInstanceId)] = mid;
    return ok(null, 'Template ' + body.TemplateId + ' saved');
  }],
  ['GET', /^\/cache\/TemplateDetails\/([^/]+)\/([^/]+)$/, (m, body, query) => {
    const template = cache.templates[m[1]];
    return template ? ok(templateVariant(template, m[2], query.get('lastUpdateTime'))) : fail(404, 'Template ' + m[1] + ' not found');
  }],
  ['DELETE', /^\/cache\/TemplateDetails\/([^/]+)$/, (m) => {
    if (!cache.templates[m[1]]) return fail(404, 'Template ' + m[1] + ' not found');
    delete cache.templates[m[1]];
    return ok(null, 'Template ' + m[1] + ' deleted');
  }],
  ['GET', /^\/cache\/TemplateDetailsByMgrInstanceId\/([^/]+)$/, (m) => {
    const mid = cache.templatesByMid[m[1]];
    return mid ? ok(mid) : fail(404, 'Manager instance ' + m[1] + ' not found');
  }],

  // The value is JSON text: one user, a list of users, or users by id. Each is kept by its id.
  ['POST', /^\/cache\/saveUserData$/, (m, body) => {
    if (!body.key || typeof body.value !== 'string') return fail(400, 'key and value are required');
    let value;
    try { value = JSON.parse(body.value); } catch (e) { return fail(400, 'value is not JSON'); }
    cache.userData[body.key] = value;
    let users = Array.isArray(value) ? value : [value];
    if (!Array.isArray(value) && value && !firstField(value, USER_ID_FIELDS))
      users = Object.keys(value).map(k => Object.assign({ UserId: k }, value[k]));
    let count = 0;
    for (const u of users) {
      const id = firstField(u, USER_ID_FIELDS);
      if (!id) continue;
      cache.users[id] = Object.assign(cache.users[id] || {}, u);
      count++;
    }
    return count > 0 ? ok(null, count + ' user(s) saved') : fail(400, 'No user in value');
  }],
  ['GET', /^\/cache\/getUserDetails\/([^/]+)$/, (m) => {
    const id = decodeURIComponent(m[1]);
    return cache.users[id] ? ok(cache.users[id]) : fail(404, 'User ' + id + ' not found');
  }],
  ['GET', /^\/cache\/UserTemplateDetails\/([^/]+)\/([^/]+)$/, (m, body, query) => {
    const id = decodeURIComponent(m[1]);
    const templateId = firstField(cache.users[id], TEMPLATE_ID_FIELDS);
    if (!templateId) return fail(404, 'No template for user ' + id);
    const template = cache.templates[templateId];
    return template ? ok(templateVariant(template, m[2], query.get('lastUpdateTime'))) : fail(404, 'Template ' + templateId + ' not found');
  }],
  ['POST', /^\/cache\/updateUserAdditionalData$/, (m, body) =>
    updateUser(firstField(body, USER_ID_FIELDS), { DOB: body.DOB, MobileNo: body.MobileNo })],
  ['POST', /^\/cache\/updateUserPasswordData$/, (m, body) =>
    updateUser(firstField(body, USER_ID_FIELDS), { Col178: body.Col178 })],
  ['POST', /^\/cache\/updateUserSecLevAuthData$/, (m, body) => {
    const fields = body.data && typeof body.data === 'object' ? body.data : body;
    return updateUser(firstField(body, USER_ID_FIELDS) || firstField(fields, USER_ID_FIELDS), fields);
  }]
];

// ---- SSO server ---------------------------------------------------------------------------
const sso = {
  twoFA: {}              // "AppId/InstanceId/UserId" -> {TwoFAStatus, UpdatedOn}
};

function ssoAnswer(status, ok, message) {
  return [status, { ResponseStatus: ok, ResponseMessage: message }];
}

const ssoRoutes = [
  ['POST', /^\/sso\/Change2FAStatus$/, (m, body) => {
    for (const f of ['UserId', 'AppId', 'InstanceId'])
      if (!body[f]) return ssoAnswer(400, false, f + ' is required');
    if (body.TwoFAStatus !== 'Y' && body.TwoFAStatus !== 'N') return ssoAnswer(400, false, 'TwoFAStatus must be Y or N');
    sso.twoFA[[body.AppId, body.InstanceId, body.UserId].join('/')] = { TwoFAStatus: body.TwoFAStatus, UpdatedOn: new Date().toISOString() };
    return ssoAnswer(200, true, '2FA ' + (body.TwoFAStatus === 'Y' ? 'enabled' : 'disabled') + ' for ' + body.UserId);
  }],
  ['GET', /^\/sso\/2FAStatus\/([^/]+)\/([^/]+)\/([^/]+)$/, (m) => {
    const rec = sso.twoFA[[m[1], m[2], m[3]].map(decodeURIComponent).join('/')];
    return rec ? [200, Object.assign({ ResponseStatus: true, ResponseMessage: 'Found' }, rec)] : ssoAnswer(404, false, 'No 2FA status for ' + decodeURIComponent(m[3]));
  }]
];

// ---- scheduler API ------------------------------------------------------------------------
const scheduler = {
  managerSyncs: {}       // manager IP -> [{TransactionId, RequestedOn}], in the order asked
};

function restAnswer(status, ok, object, message) {
  return [status, { ResponseStatus: ok, ResponseObject: object === undefined ? null : object, Messages: message ? [message] : [] }];
}

const schedulerRoutes = [
  ['POST', /^\/scheduler\/API\/UserData\/SyncManagerDataBOD$/, (m, body) => {
    for (const f of ['ManagerIP', 'TransactionId'])
      if (!body[f]) return restAnswer(400, false, null, f + ' is required');
    const ip = String(body.ManagerIP);
    (scheduler.managerSyncs[ip] = scheduler.managerSyncs[ip] || []).push({ TransactionId: String(body.TransactionId), RequestedOn: new Date().toISOString() });
    return restAnswer(200, true, String(body.TransactionId), 'User data sync queued for Manager IP ' + ip);
  }],
  ['GET', /^\/scheduler\/API\/UserData\/SyncManagerDataBOD\/([^/]+)$/, (m) => {
    const syncs = scheduler.managerSyncs[decodeURIComponent(m[1])];
    return syncs ? restAnswer(200, true, syncs) : restAnswer(404, false, null, 'No sync asked for Manager IP ' + decodeURIComponent(m[1]));
  }]
];

// ---- the route table ----------------------------------------------------------------------
const routes = [].concat(cacheRoutes, ssoRoutes, schedulerRoutes);

function handle(req, text) {
  const parsed = new URL(req.url, 'http://' + HOST);
  let body = {};
  if (text.length > 0) {
    try { body = JSON.parse(text); } catch (e) { return fail(400, 'Body is not JSON'); }
    if (body === null || typeof body !== 'object') return fail(400, 'Body is not a JSON object');
  }
  for (const [method, pattern, handler] of routes) {
    const m = method === req.method && pattern.exec(parsed.pathname);
    if (m) return handler(m, body, parsed.searchParams);
  }
  return fail(404, 'No route for ' + req.method + ' ' + parsed.pathname);
}

http.createServer((req, res) => {
  const chunks = [];
  req.on('data', c => chunks.push(c));
  req.on('end', () => {
    let status, answer;
    try { [status, answer] = handle(req, Buffer.concat(chunks).toString('utf8')); }
    catch (e) { [status, answer] = fail(500, String(e && e.message)); }
    const out = JSON.stringify(answer);
    res.writeHead(status, { 'Content-Type': 'application/json', 'Content-Length': Buffer.byteLength(out) });
    res.end(out);
  });
}).listen(PORT, HOST, () => console.log('stand-in services on http://' + HOST + ':' + PORT));
