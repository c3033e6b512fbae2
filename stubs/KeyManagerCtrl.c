/*
 * KeyManagerCtrl.c - stand-in for the native library KeyManagerCtrl.dll, which cannot be had here.
 *
 * It plays the issuing service and the device (certificate store) in plain form, so that the
 * program's calls go somewhere: every answer is computed from the inputs, a service file and the
 * state (trusted CA certificates, requests, installed certificates, settings and notification
 * defaults, counters), which lives in a state file beside the service file, so that a link's new
 * process, the silent mode and a restarted program all see the same requests and certificates.
 * It exports exactly the functions src/ declares with DllImport, cdecl: C# string -> const char*
 * (UTF-8), StringBuilder -> char*, [MarshalAs(LPWStr)] StringBuilder -> UTF-16 buffer of 16-bit
 * units, bool -> 4-byte int, long -> int64_t, uint -> uint32_t.
 * No answer is longer than the capacity getStringLength() gives for its buffer.
 *
 * Service file: path from $KEYMANAGERCTRL_CONF, else KeyManagerCtrl.conf in the working
 * directory; read on first use and again whenever $KEYMANAGERCTRL_CONF names another file, which
 * brings that file's own state. Plain "key=value" lines (no spaces around '='; lines starting
 * with '#' are comments; values at most 255 bytes):
 *   host=localhost              the service's host; only host:port connects
 *   port=443
 *   ca.trusted=no               yes: the service's CA certificate is trusted from the start
 *   service.mode=application    application | invitation
 *   custom.<key>=value          loadCustomConf's answer, <key> one of host ("name[:port]"),
 *                               readonly.host, http.port, use.user.certificate,
 *                               use.computer.certificate, hide.tab.SettingNotify, hide.tab.Detail,
 *                               use.command.Copy, use.command.SendMail (absent: "")
 *   notify.expired=yes          notification defaults (yes|no, yes|no, days)
 *   notify.willExpire=yes
 *   notify.days=30
 *   cert.days=365               validity of the certificates issued, in days (0 or less: expired)
 *   account=alice               starts an account; the lines below it belong to it
 *   password=secret
 *   mail=alice@example.com
 *   note.title=Device name      device note title ("" = no device note)
 *   code=INVITE1                invitation code; accepting it, or a password carrying it
 *                               ("\t1\t" + code, link modes), approves the account's request
 *   rule=approve                how the service answers a request: approve | hold | reject
 * Absent keys: port 443, ca.trusted no, service.mode application, notify yes/yes/30, cert.days 365,
 * rule approve. In invitation mode a withdrawal asks for no password (the program has none then).
 * State file: the service file's path with ".state" appended, tab-separated lines written after
 * every change and read again whenever another process has changed it; once written, its CA and
 * notification settings win over the service file's. Delete it to start afresh.
 * Log lines go to the file named by $KEYMANAGERCTRL_LOG (appended), else to standard error.
 * Signed profiles and the diagnostic report are written to $TMPDIR (else /tmp; %TEMP% on Windows).
 *
 * Build: stubs/build.sh (gcc -shared -fPIC; MinGW, with iphlpapi and ws2_32, for KeyManagerCtrl.dll).
 */
#define __USE_MINGW_ANSI_STDIO 1
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <sys/stat.h>
#ifdef _WIN32
#include <winsock2.h>
#include <ws2tcpip.h>
#include <iphlpapi.h>
#include <process.h>
#define API __declspec(dllexport)
#define getpid _getpid
#define SEP "\\"
#else
#include <ifaddrs.h>
#include <net/if.h>
#include <netdb.h>
#include <sys/socket.h>
#include <unistd.h>
#define API __attribute__((visibility("default")))
#define SEP "/"
#endif

#define VERSION "1.0.0 (stand-in)"
#define S(x) ((x) ? (x) : "")
#define CP(d, s) snprintf(d, sizeof(d), "%s", S(s))
enum { CAP_MSG = 8192, CAP_LOGON = 8192, CAP_STATE = 256, CAP_DETAIL = 8192, CAP_CONF = 8192,
       CAP_SYS = 2048, CAP_MAC = 16384, CAP_VER = 64, CAP_PATH = 260, MAXA = 64, MAXR = 512, MAXC = 512 };

typedef void (*RemoveSignatureFn)(uint16_t *signedPath, uint16_t *plistPath);
typedef int (*MessageBoxFn)(uint16_t *json);
typedef struct { char id[256], pw[256], mail[256], title[256], code[256], rule[16]; } Account;
typedef struct { char id[16], rid[32], type[16], host[256], user[256], state[16], last[24], cert[48], note[256]; } Request;
typedef struct { char cn[256], id[48], type[16], host[256], user[256]; unsigned long long serial;
                 time_t from, to; int nexp, nwill; long days; } Cert;
typedef struct { char s[24576]; size_t n; } Buf;

static const char *ckeys[9] = { "host", "readonly.host", "http.port", "use.user.certificate",
    "use.computer.certificate", "hide.tab.SettingNotify", "hide.tab.Detail", "use.command.Copy",
    "use.command.SendMail" };
static struct { char host[256], mode[32], custom[9][256]; unsigned port; } conf;
static Account accounts[MAXA];
static Request req[MAXR];
static Cert cert[MAXC];
static int nacct, nreq, ncert, caTrusted, nexp = 1, nwill = 1, noproxy, samekey;
static long ndays = 30, certDays = 365;
static unsigned seq;
static char statePath[1040];
static struct stat seen;

/* ---- text helpers ---- */
static void add(Buf *b, const char *fmt, ...)
{
    va_list ap;
    int n;
    va_start(ap, fmt);
    n = vsnprintf(b->s + b->n, sizeof b->s - b->n, fmt, ap);
    va_end(ap);
    b->n = n < 0 ? b->n : b->n + (size_t)n >= sizeof b->s ? sizeof b->s - 1 : b->n + (size_t)n;
}
static const char *sep(Buf *b) { char c = b->n ? b->s[b->n - 1] : '{'; return c == '{' || c == '[' ? "" : ","; }
static void js(Buf *b, const char *k, const char *v)      /* "k":"v" with v escaped */
{
    const unsigned char *p = (const unsigned char *)S(v);
    add(b, "%s\"%s\":\"", sep(b), k);
    for (; *p; p++)
        if (*p == '"' || *p == '\\') add(b, "\\%c", *p);
        else if (*p < 0x20) add(b, "\\u%04x", *p);
        else add(b, "%c", *p);
    add(b, "\"");
}
static void jb(Buf *b, const char *k, int v) { add(b, "%s\"%s\":%s", sep(b), k, v ? "true" : "false"); }
static void jnum(Buf *b, const char *k, long long v) { add(b, "%s\"%s\":%lld", sep(b), k, v); }

static void put8(char *d, size_t cap, const char *s)       /* at most cap bytes with NUL */
{
    size_t n = strlen(s);
    if (!d || !cap) return;
    n = n < cap ? n : cap - 1;
    memcpy(d, s, n);
    d[n] = 0;
}
static void put16(uint16_t *d, size_t cap, const char *s)  /* UTF-8 -> UTF-16, cap units with NUL */
{
    const unsigned char *p = (const unsigned char *)s;
    size_t n = 0;
    if (!d || !cap) return;
    while (*p && n + 1 < cap) {
        uint32_t c = *p++;
        int k = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (k) c &= 0x3Fu >> k;
        while (k-- > 0 && (*p & 0xC0) == 0x80) c = c << 6 | (*p++ & 0x3F);
        if (c < 0x10000) d[n++] = (uint16_t)c;
        else if (n + 2 < cap) { c -= 0x10000; d[n++] = (uint16_t)(0xD800 | c >> 10); d[n++] = (uint16_t)(0xDC00 | (c & 0x3FF)); }
        else break;
    }
    d[n] = 0;
}
static void from16(char *d, size_t cap, const uint16_t *s)   /* UTF-16 -> UTF-8 */
{
    size_t n = 0;
    for (; s && *s && n + 5 < cap; s++) {
        uint32_t c = *s;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000) { c = 0x10000 + ((c - 0xD800) << 10); c += *++s - 0xDC00; }
        if (c < 0x80) d[n++] = (char)c;
        else if (c < 0x800) { d[n++] = (char)(0xC0 | c >> 6); d[n++] = (char)(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) { d[n++] = (char)(0xE0 | c >> 12); d[n++] = (char)(0x80 | (c >> 6 & 0x3F)); d[n++] = (char)(0x80 | (c & 0x3F)); }
        else { d[n++] = (char)(0xF0 | c >> 18); d[n++] = (char)(0x80 | (c >> 12 & 0x3F)); d[n++] = (char)(0x80 | (c >> 6 & 0x3F)); d[n++] = (char)(0x80 | (c & 0x3F)); }
    }
    d[n] = 0;
}
static char *stamp(time_t t, char *out) { strftime(out, 24, "%Y/%m/%d %H:%M:%S", localtime(&t)); return out; }
#ifndef _WIN32
static void readline(const char *path, char *out, size_t cap)
{
    FILE *f = fopen(path, "r");
    out[0] = 0;
    if (f) { if (!fgets(out, (int)cap, f)) out[0] = 0; fclose(f); }
    out[strcspn(out, "\r\n")] = 0;
}
#endif
static const char *tmpdir(void)
{
#ifndef _WIN32
    const char *t = getenv("TMPDIR");
    return t && *t ? t : "/tmp";
#else
    const char *t = getenv("TEMP");
    return t && *t ? t : ".";
#endif
}
static void klog(unsigned level, const char *fmt, ...)
{
    const char *path = getenv("KEYMANAGERCTRL_LOG");
    FILE *f = path && *path ? fopen(path, "a") : NULL;
    char t[24];
    va_list ap;
    fprintf(f ? f : stderr, "%s [%u] ", stamp(time(NULL), t), level);
    va_start(ap, fmt);
    vfprintf(f ? f : stderr, fmt, ap);
    va_end(ap);
    fputc('\n', f ? f : stderr);
    if (f) fclose(f);
}
static int fail(uint16_t *msg, const char *fmt, ...)       /* message to the caller and the log; 0 */
{
    char m[1024];
    va_list ap;
    va_start(ap, fmt);
    vsnprintf(m, sizeof m, fmt, ap);
    va_end(ap);
    klog(1, "%s", m);
    put16(msg, CAP_MSG, m);
    return 0;
}
static int done(uint16_t *msg) { put16(msg, CAP_MSG, ""); return 1; }

/* ---- the service file and the service ---- */
static int yes(const char *v) { return !strcmp(v, "yes") || !strcmp(v, "true") || !strcmp(v, "1"); }
static void readConf(const char *path)
{
    char line[1024], *v;
    Account *a = NULL;
    FILE *f;
    int i;
    snprintf(statePath, sizeof statePath, "%s.state", path);
    memset(&seen, 0, sizeof seen);
    memset(&conf, 0, sizeof conf);
    strcpy(conf.mode, "application");
    conf.port = 443;
    nacct = caTrusted = nreq = ncert = noproxy = samekey = 0;
    nexp = nwill = 1;
    ndays = 30;
    certDays = 365;
    if (!(f = fopen(path, "r"))) { klog(1, "service file %s not found", path); return; }
    while (fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        if (line[0] == '#' || !(v = strchr(line, '='))) continue;
        *v++ = 0;
        if (!strcmp(line, "account")) {
            if (nacct < MAXA) { a = &accounts[nacct++]; CP(a->id, v); strcpy(a->rule, "approve"); }
        }
        else if (!strcmp(line, "host")) CP(conf.host, v);
        else if (!strcmp(line, "port")) conf.port = (unsigned)strtoul(v, NULL, 10);
        else if (!strcmp(line, "ca.trusted")) caTrusted = yes(v);
        else if (!strcmp(line, "service.mode")) CP(conf.mode, v);
        else if (!strcmp(line, "notify.expired")) nexp = yes(v);
        else if (!strcmp(line, "notify.willExpire")) nwill = yes(v);
        else if (!strcmp(line, "notify.days")) ndays = strtol(v, NULL, 10);
        else if (!strcmp(line, "cert.days")) certDays = strtol(v, NULL, 10);
        else if (!strncmp(line, "custom.", 7)) {
            for (i = 0; i < 9 && strcmp(line + 7, ckeys[i]); i++) ;
            if (i < 9) CP(conf.custom[i], v);
        }
        else if (a && !strcmp(line, "password")) CP(a->pw, v);
        else if (a && !strcmp(line, "mail")) CP(a->mail, v);
        else if (a && !strcmp(line, "note.title")) CP(a->title, v);
        else if (a && !strcmp(line, "code")) CP(a->code, v);
        else if (a && !strcmp(line, "rule")) CP(a->rule, v);
        else klog(1, "%s: unknown key %s", path, line);
    }
    fclose(f);
}
/* splits a line at tabs into at most max fields, the last keeping the rest; their count */
static int split(char *s, char **f, int max)
{
    int n = 0;
    s[strcspn(s, "\r\n")] = 0;
    for (f[n++] = s; n < max && (s = strchr(s, '\t')); f[n++] = s) *s++ = 0;
    return n;
}
/* the state file, when it is not as this process last read or wrote it */
static void readState(void)
{
    char line[2048], *f[12];
    struct stat st;
    FILE *fp;
    if (stat(statePath, &st) || (st.st_mtime == seen.st_mtime && st.st_size == seen.st_size) || !(fp = fopen(statePath, "r"))) return;
    seen = st;
    nreq = ncert = 0;
    while (fgets(line, sizeof line, fp)) {
        int n = split(line, f, 12);
        if (n == 8 && !strcmp(f[0], "settings")) {
            unsigned last = (unsigned)strtoul(f[7], NULL, 10);
            caTrusted = atoi(f[1]); nexp = atoi(f[2]); nwill = atoi(f[3]); ndays = atol(f[4]); noproxy = atoi(f[5]); samekey = atoi(f[6]);
            seq = seq < last ? last : seq;
        }
        else if (n == 10 && !strcmp(f[0], "request") && nreq < MAXR) {
            Request *r = &req[nreq++];
            CP(r->id, f[1]); CP(r->rid, f[2]); CP(r->type, f[3]); CP(r->host, f[4]); CP(r->user, f[5]);
            CP(r->state, f[6]); CP(r->last, f[7]); CP(r->cert, f[8]); CP(r->note, f[9]);
        }
        else if (n == 12 && !strcmp(f[0], "cert") && ncert < MAXC) {
            Cert *c = &cert[ncert++];
            CP(c->cn, f[1]); CP(c->id, f[2]); CP(c->type, f[3]); CP(c->host, f[4]); CP(c->user, f[5]);
            c->serial = strtoull(f[6], NULL, 10); c->from = (time_t)strtoll(f[7], NULL, 10); c->to = (time_t)strtoll(f[8], NULL, 10);
            c->nexp = atoi(f[9]); c->nwill = atoi(f[10]); c->days = atol(f[11]);
        }
    }
    fclose(fp);
}
static void save(void)
{
    FILE *f = fopen(statePath, "w");
    int i;
    if (!f) { klog(1, "could not write the state file %s", statePath); return; }
    fprintf(f, "settings\t%d\t%d\t%d\t%ld\t%d\t%d\t%u\n", caTrusted, nexp, nwill, ndays, noproxy, samekey, seq);
    for (i = 0; i < nreq; i++)
        fprintf(f, "request\t%s\t%s\t%s\t%s\t%s\t%s\t%s\t%s\t%s\n", req[i].id, req[i].rid, req[i].type, req[i].host,
                req[i].user, req[i].state, req[i].last, req[i].cert, req[i].note);
    for (i = 0; i < ncert; i++)
        fprintf(f, "cert\t%s\t%s\t%s\t%s\t%s\t%llu\t%lld\t%lld\t%d\t%d\t%ld\n", cert[i].cn, cert[i].id, cert[i].type, cert[i].host,
                cert[i].user, cert[i].serial, (long long)cert[i].from, (long long)cert[i].to, cert[i].nexp, cert[i].nwill, cert[i].days);
    fclose(f);
    stat(statePath, &seen);
}
/* the service file when $KEYMANAGERCTRL_CONF names another one, then the state */
static void load(void)
{
    static char loaded[1024] = "\n";
    const char *path = getenv("KEYMANAGERCTRL_CONF");
    if (!path || !*path) path = "KeyManagerCtrl.conf";
    if (strcmp(loaded, path)) { CP(loaded, path); readConf(path); }
    readState();
}
static int reach(const char *host, uint32_t port) { load(); return *conf.host && !strcmp(S(host), conf.host) && port == conf.port; }
static int unreached(uint16_t *msg, const char *host, uint32_t port)
{
    return fail(msg, "Could not connect to %.255s:%u.", S(host), (unsigned)port);
}
static Account *account(const char *id)
{
    int i;
    load();
    for (i = 0; i < nacct; i++) if (!strcmp(accounts[i].id, S(id))) return &accounts[i];
    return NULL;
}
/* password, optionally followed by "\t1\t" and the invitation code */
static int passOk(const Account *a, const char *pw)
{
    const char *t = strstr(S(pw), "\t1\t");
    size_t n = t ? (size_t)(t - pw) : strlen(S(pw));
    return a && strlen(a->pw) == n && !strncmp(a->pw, S(pw), n) && (!t || !strcmp(t + 3, a->code));
}
/* a password that passOk took carries the account's invitation code, which approves */
static int invited(const char *pw) { return strstr(S(pw), "\t1\t") != NULL; }
static const char *ruleState(const Account *a)
{
    return !strcmp(a->rule, "approve") ? "approved" : !strcmp(a->rule, "reject") ? "rejected" : "requested";
}
static Request *findReq(const char *id)
{
    int i;
    load();
    for (i = 0; i < nreq; i++) if (!strcmp(req[i].rid, S(id)) || !strcmp(req[i].id, S(id))) return &req[i];
    return NULL;
}
static Request *newestReq(const char *host, const char *user, const char *type)
{
    int i;
    for (i = nreq - 1; i >= 0; i--)
        if (!strcmp(req[i].host, S(host)) && !strcmp(req[i].user, S(user)) && !strcmp(req[i].type, S(type))) return &req[i];
    return NULL;
}
static Request *addReq(const char *host, const Account *a, const char *type, const char *note, const char *state, const char *certId)
{
    Request *r = nreq < MAXR ? &req[nreq++] : NULL;
    if (!r) return NULL;
    memset(r, 0, sizeof *r);
    seq++;
    snprintf(r->id, sizeof r->id, "%u", seq);
    snprintf(r->rid, sizeof r->rid, "RQ%08X%04X", (unsigned)time(NULL), seq & 0xFFFF);
    CP(r->type, type); CP(r->host, host); CP(r->user, a->id); CP(r->state, state); CP(r->note, note); CP(r->cert, certId);
    stamp(time(NULL), r->last);
    klog(0, "request %s of %s (%s) on %s: %s", r->rid, r->user, r->type, r->host, r->state);
    save();
    return r;
}
static void reqJson(Buf *b, const Request *r)
{
    b->n = 0;
    add(b, "{");
    js(b, "id", r->id); js(b, "type", r->type); js(b, "host", r->host); js(b, "state", r->state);
    js(b, "userId", r->user); js(b, "requestId", r->rid); js(b, "serialNumber", ""); js(b, "lastUpdate", r->last);
    js(b, "deviceNote", r->note);
    add(b, "}");
}
static void userInfo(char *out, const Account *a, const char *host, const char *type, const char *state, const char *note)
{
    Buf b = { "", 0 };
    char cookie[24] = "";
    if (a) snprintf(cookie, sizeof cookie, "%08X%08X", (unsigned)time(NULL), ++seq);
    add(&b, "{");
    js(&b, "session.cookie", cookie); js(&b, "host", host); js(&b, "userId", a ? a->id : "");
    js(&b, "type", type); js(&b, "serviceMode", conf.mode); js(&b, "state", state);
    js(&b, "userMailAddress", a ? a->mail : ""); js(&b, "device.note.title", a ? a->title : "");
    js(&b, "device.note.value", note);
    add(&b, "}");
    put8(out, CAP_LOGON, b.s);
}
/* the service's CA certificate, named in the plist of a signed profile */
static void caName(char *out, size_t cap) { load(); snprintf(out, cap, "%.200s Root CA", conf.host); }
static size_t wrap(uint8_t *w, size_t n, int tag, const char *pre, size_t np, const char *post, size_t nq)
{
    uint8_t t[4096];
    size_t h = 0, m = np + n + nq;
    memcpy(t, pre, np); memcpy(t + np, w, n); memcpy(t + np + n, post, nq);
    w[h++] = (uint8_t)tag;
    if (m >= 256) { w[h++] = 0x82; w[h++] = (uint8_t)(m >> 8); }
    else if (m >= 128) w[h++] = 0x81;
    w[h++] = (uint8_t)m;
    memcpy(w + h, t, m);
    return h + m;
}
/* writes a DER CMS SignedData (no signers) holding the plist; gives its path and a path for the plist */
static int profile(uint16_t *ps, uint16_t *pp, uint16_t *msg)
{
    static const char data[] = "\x06\x09\x2A\x86\x48\x86\xF7\x0D\x01\x07\x01", sgnd[] = "\x06\x09\x2A\x86\x48\x86\xF7\x0D\x01\x07\x02";
    uint8_t w[4096];
    char ca[256], sp[512], lp[512];
    size_t n;
    FILE *f;
    caName(ca, sizeof ca);
    n = (size_t)snprintf((char *)w, 1024, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<plist version=\"1.0\">\n<dict>\n"
        "<key>PayloadContent</key>\n<array>\n<dict><key>PayloadCertificateName</key><string>%s</string></dict>\n"
        "</array>\n</dict>\n</plist>\n", ca);
    n = wrap(w, n, 0x04, "", 0, "", 0);
    n = wrap(w, n, 0xA0, "", 0, "", 0);
    n = wrap(w, n, 0x30, data, 11, "", 0);
    n = wrap(w, n, 0x30, "\x02\x01\x01\x31\x00", 5, "\x31\x00", 2);
    n = wrap(w, n, 0xA0, "", 0, "", 0);
    n = wrap(w, n, 0x30, sgnd, 11, "", 0);
    seq++;
    snprintf(sp, sizeof sp, "%.400s" SEP "KeyManagerCtrl-%d-%u.p7s", tmpdir(), (int)getpid(), seq);
    snprintf(lp, sizeof lp, "%.400s" SEP "KeyManagerCtrl-%d-%u.plist", tmpdir(), (int)getpid(), seq);
    if (strlen(lp) >= CAP_PATH || !(f = fopen(sp, "wb"))) return fail(msg, "Could not write the CA certificate file %s.", sp);
    fwrite(w, 1, n, f);
    fclose(f);
    put16(ps, CAP_PATH, sp);
    put16(pp, CAP_PATH, lp);
    klog(0, "signed profile %s naming %s", sp, ca);
    return 1;
}
/* installs the service's CA certificates the plist names; their count, and a message in m */
static int install(const uint16_t *pp, char *m, size_t cap)
{
    static const char tag[] = "<key>PayloadCertificateName</key><string>";
    char path[1024], ca[256], d[8192];
    const char *p;
    size_t n = 0;
    int count = 0;
    FILE *f;
    from16(path, sizeof path, pp);
    caName(ca, sizeof ca);
    if ((f = fopen(path, "rb"))) { n = fread(d, 1, sizeof d - 1, f); fclose(f); }
    d[n] = 0;
    for (p = d; (p = strstr(p, tag)); ) {
        p += strlen(tag);
        if (strcspn(p, "<") == strlen(ca) && !strncmp(p, ca, strlen(ca))) count++;
    }
    if (count) { caTrusted = 1; save(); }
    if (count) snprintf(m, cap, "%d CA certificate(s) installed: %s.", count, ca);
    else snprintf(m, cap, n ? "The file %.500s names no CA certificate of %.255s." : "The file %.500s is empty.", path, conf.host);
    klog(count ? 0 : 1, "%s", m);
    return count;
}
static int showNotify(const Cert *c)
{
    time_t now = time(NULL);
    return (c->nexp && now >= c->to) || (c->nwill && now < c->to && now + c->days * 86400L >= c->to);
}
static void certJson(Buf *b, const Cert *c)
{
    char t[24], hex[24], dec[24], ca[256];
    Request *r = newestReq(c->host, c->user, c->type);
    time_t now = time(NULL);
    caName(ca, sizeof ca);
    snprintf(dec, sizeof dec, "%llu", c->serial);
    snprintf(hex, sizeof hex, "%llX", c->serial);
    b->n = 0;
    add(b, "{");
    js(b, "cn", c->cn); js(b, "id", c->id); js(b, "type", c->type); js(b, "host", c->host); js(b, "userId", c->user);
    js(b, "expired", stamp(c->to, t)); jb(b, "expiredNotification", c->nexp); jb(b, "beforeExpiration", c->nwill);
    jnum(b, "daysBeforeExpired", c->days); js(b, "serialNumber", dec); js(b, "serialNumberHex", hex);
    jb(b, "inRequestList", r != NULL); jb(b, "showNotifyCertExpired", showNotify(c)); jb(b, "IsDeletePossible", 1);
    js(b, "isEnabledCertificate", now < c->to ? "true" : "false");
    js(b, "IsExpiring", now < c->to && now + c->days * 86400L >= c->to ? "true" : "false");
    js(b, "issuedDate", stamp(c->from, t)); js(b, "issuer", ca); jb(b, "isExpanded", 0);
    add(b, "}");
}
static Cert *findCert(const char *id)
{
    int i;
    load();
    for (i = 0; i < ncert; i++) if (!strcmp(cert[i].id, S(id))) return &cert[i];
    return NULL;
}
static void detailJson(Buf *b, const Cert *c, const char *id, int machine)
{
    char m[512] = "", t[24], f[24], hex[24], dec[24], ca[256];
    caName(ca, sizeof ca);
    if (c) { snprintf(dec, sizeof dec, "%llu", c->serial); snprintf(hex, sizeof hex, "%llX", c->serial); }
    else snprintf(m, sizeof m, "The certificate %.255s is not in the %s store.", S(id), machine ? "Computer" : "User");
    b->n = 0;
    add(b, "{");
    jb(b, "isExist", c != NULL); js(b, "message", m); js(b, "commonName", c ? c->cn : "");
    js(b, "serialNumber", c ? dec : ""); js(b, "serialNumberHex", c ? hex : ""); js(b, "thumbprint", c ? c->id : "");
    js(b, "notBefore", c ? stamp(c->from, f) : ""); js(b, "notAfter", c ? stamp(c->to, t) : "");
    js(b, "issuer", c ? ca : "");
    add(b, "}");
}
API void deleteCertificate(const char *certificateId);
static unsigned long long mix(unsigned long long x)
{
    x += 0x9E3779B97F4A7C15ULL;
    x = (x ^ x >> 30) * 0xBF58476D1CE4E5B9ULL;
    x = (x ^ x >> 27) * 0x94D049BB133111EBULL;
    return x ^ x >> 31;
}
/* the device side of entryDevice/entryDevicePlus: installs the certificate of an approved request */
static int issue(const char *rid, const char *pw, RemoveSignatureFn rs, MessageBoxFn mb, uint16_t *msg)
{
    Request *r = findReq(rid), q;
    Account *a;
    unsigned long long h;
    const char *p;
    Cert *c;
    int i;
    if (!r) return fail(msg, "The request %.255s was not found.", S(rid));
    q = *r;   /* r may move when the state is read again, as while the callbacks wait on the user */
    a = account(q.user);
    if (!passOk(a, pw)) return fail(msg, "The password of %s is incorrect.", q.user);
    if (strcmp(q.state, "approved")) return fail(msg, "The request %s is not approved (%s).", q.rid, q.state);
    if (rs) {
        uint16_t ps[CAP_PATH], pp[CAP_PATH], j[1024];
        char m[1024];
        Buf b = { "{", 1 };
        if (!caTrusted) {
            js(&b, "tag", "HTTPSwarning"); js(&b, "param1", q.host); add(&b, "}");
            put16(j, sizeof j / 2, b.s);
            if (mb(j) != 1) return fail(msg, "The installation was cancelled.");
        }
        if (!profile(ps, pp, msg)) return 0;
        rs(ps, pp);
        if (!install(pp, m, sizeof m)) { put16(msg, CAP_MSG, m); return 0; }
    }
    if (*q.cert) deleteCertificate(q.cert);   /* an update replaces the certificate it names */
    if (ncert == MAXC) return fail(msg, "The certificate store is full.");
    c = &cert[ncert++];
    memset(c, 0, sizeof *c);
    CP(c->cn, q.user); CP(c->type, q.type); CP(c->host, q.host); CP(c->user, q.user);
    c->serial = (unsigned long long)time(NULL) << 16 | (++seq & 0xFFFF);
    for (h = c->serial, p = q.host; *p; p++) h = mix(h ^ (unsigned char)*p);
    for (i = 0; i < 5; i++) snprintf(c->id + 8 * i, 9, "%08X", (unsigned)((h = mix(h)) >> 32));
    c->from = time(NULL);
    c->to = c->from + certDays * 86400L;
    c->nexp = nexp; c->nwill = nwill; c->days = ndays;
    klog(0, "certificate %s (serial %llX) of %s installed in the %s store; request %s done", c->id, c->serial, c->cn, c->type, q.rid);
    if ((r = findReq(q.rid))) memmove(r, r + 1, (size_t)(req + --nreq - r) * sizeof *r);
    save();
    return done(msg);
}

/* ---- exports ---- */
API void addLog(uint32_t level, const char *message) { klog(level, "%s", S(message)); }

API int getStringLength(const char *key)
{
    static const char *k[] = { "errorMessage", "logonInfo", "state", "certDetail", "customConf", "systemInformation", "macAddress", "version" };
    static const int n[] = { CAP_MSG, CAP_LOGON, CAP_STATE, CAP_DETAIL, CAP_CONF, CAP_SYS, CAP_MAC, CAP_VER };
    int i;
    for (i = 0; i < 8; i++) if (!strcmp(S(key), k[i])) return n[i];
    return CAP_MSG;
}

API void loadCustomConf(char *out)
{
    Buf b = { "{", 1 };
    int i;
    load();
    for (i = 0; i < 9; i++) js(&b, ckeys[i], conf.custom[i]);
    add(&b, "}");
    put8(out, CAP_CONF, b.s);
}

API int connectHost(const char *host, uint32_t port, int32_t *error, uint16_t *msg)
{
    int ok = reach(host, port);
    if (error) *error = ok ? 0 : 0x2EFD;
    return ok ? done(msg) : unreached(msg, host, port);
}

API int connectAndVerifyHost(const char *host, uint32_t port, uint16_t *result)
{
    int ok = reach(host, port);
    char m[512] = "";
    Buf b = { "{", 1 };
    if (!ok) snprintf(m, sizeof m, "Could not connect to %.255s:%u.", S(host), (unsigned)port);
    else if (!caTrusted) snprintf(m, sizeof m, "The CA certificate of %s is not trusted.", conf.host);
    jb(&b, "isConnected", ok); jnum(&b, "error_code", ok ? 0 : 0x2EFD); js(&b, "message", ok ? "" : m);
    add(&b, ",\"server_cert_verify\":{");
    jb(&b, "isVerified", ok && caTrusted); jb(&b, "isTrusted", ok && caTrusted); jnum(&b, "error_code", 0);
    js(&b, "message", ok ? m : ""); add(&b, ",\"cert_info\":{"); js(&b, "common_name", ok ? conf.host : ""); add(&b, "}}}");
    put16(result, CAP_MSG, b.s);
    klog(ok ? 0 : 1, "connectAndVerifyHost %.255s:%u: %s", S(host), (unsigned)port, b.s);
    return ok;
}

API int getEPSapInfo(const char *host, uint32_t port, char *info, uint16_t *msg)
{
    int ok = reach(host, port);
    Buf b = { "{", 1 };
    js(&b, "serviceMode", ok ? conf.mode : ""); js(&b, "version", ok ? VERSION : ""); add(&b, "}");
    put8(info, CAP_STATE, b.s);
    return ok ? done(msg) : unreached(msg, host, port);
}

API int downloadCACertificate(const char *host, uint32_t port, uint16_t *signedPath, uint16_t *plistPath, uint16_t *msg)
{
    if (!reach(host, port)) return unreached(msg, host, port);
    return profile(signedPath, plistPath, msg) && done(msg);
}

API int installCACertificateFromPlist(uint16_t *signedPath, uint16_t *plistPath, uint16_t *msg)
{
    char m[1024];
    int count = install(plistPath, m, sizeof m);
    (void)signedPath;
    put16(msg, CAP_MSG, m);
    return count > 0;
}

API int verifyAndInstallCACertificateFromPlist(uint16_t *signedPath, uint16_t *plistPath, uint16_t *resultJson)
{
    char m[1024];
    int count = install(plistPath, m, sizeof m);
    Buf b = { "{", 1 };
    (void)signedPath;
    jnum(&b, "countOfInstalledCACertificate", count); js(&b, "message", m); add(&b, "}");
    put16(resultJson, CAP_MSG, b.s);
    return count > 0;
}

API int logon(const char *host, uint32_t port, const char *user, const char *password, int machineStore, char *logonInfo, uint16_t *msg)
{
    const char *type = machineStore ? "Computer" : "User";
    Account *a = account(user);
    Request *r;
    if (!reach(host, port)) return unreached(msg, host, port);
    if (!passOk(a, password)) return fail(msg, "The user ID or password is incorrect.");
    r = newestReq(host, user, type);
    userInfo(logonInfo, a, host, type, strcmp(a->rule, "approve") && !invited(password) ? "ready" : "approved", r ? r->note : "");
    klog(0, "logon %s on %s:%u", a->id, host, (unsigned)port);
    return done(msg);
}

API int applyRequest(const char *host, uint32_t port, const char *user, const char *password, int machineStore,
                     const char *mail, const char *description, const char *deviceNote, const char *certificateId,
                     char *status, uint16_t *msg)
{
    Account *a = account(user);
    Request *r;
    if (!reach(host, port)) return unreached(msg, host, port);
    if (!passOk(a, password)) return fail(msg, "The user ID or password is incorrect.");
    if (!(r = addReq(host, a, machineStore ? "Computer" : "User", deviceNote, invited(password) ? "approved" : ruleState(a), certificateId)))
        return fail(msg, "Too many requests.");
    klog(0, "request %s: mail \"%s\", reason \"%s\", certificate \"%s\"", r->rid, S(mail), S(description), S(certificateId));
    put8(status, CAP_STATE, r->state);
    return done(msg);
}

API int64_t getRequestInfoCount(void) { load(); return nreq; }

API int64_t getRequestInfoLength_byIndex(uint32_t index)
{
    Buf b;
    if (index >= (uint32_t)nreq) return 1;
    reqJson(&b, &req[index]);
    return (int64_t)b.n + 1;
}

API void getRequestInfo_byIndex(uint32_t index, char *out)
{
    Buf b = { "", 0 };
    if (index < (uint32_t)nreq) reqJson(&b, &req[index]);
    put8(out, b.n + 1, b.s);
}

API int64_t getRequestInfoLength(const char *requestId)
{
    Request *r = findReq(requestId);
    Buf b = { "", 0 };
    if (r) reqJson(&b, r);
    return (int64_t)b.n + 1;
}

API void getRequestInfo(const char *requestId, char *out)
{
    Request *r = findReq(requestId);
    Buf b = { "", 0 };
    if (r) reqJson(&b, r);
    put8(out, b.n + 1, b.s);
}

API void setDeviceNote(const char *requestId, const char *note)
{
    Request *r = findReq(requestId);
    if (r) { CP(r->note, note); klog(0, "request %s: device note \"%s\"", r->rid, r->note); save(); }
}

/* "drop:<id>" asks whether the request may be withdrawn */
API int confirmRequest(const char *requestId, const char *password, char *logonInfo, uint16_t *msg)
{
    int drop = !strncmp(S(requestId), "drop:", 5);
    Request *r = findReq(S(requestId) + (drop ? 5 : 0));
    Account *a = r ? account(r->user) : NULL;
    load();
    if (!r) { userInfo(logonInfo, NULL, "", "", "", ""); return fail(msg, "The request %.255s was not found.", S(requestId)); }
    if (!passOk(a, password)) { userInfo(logonInfo, NULL, r->host, r->type, "", ""); return fail(msg, "The password of %s is incorrect.", r->user); }
    userInfo(logonInfo, a, r->host, r->type, r->state, r->note);
    if (drop && strcmp(r->state, "requested") && strcmp(r->state, "approved"))
        return fail(msg, "The request %s cannot be withdrawn (%s).", r->rid, r->state);
    return done(msg);
}

API int dropRequest(const char *requestId, const char *password, uint16_t *msg)
{
    Request *r = findReq(requestId);
    if (!r) return fail(msg, "The request %.255s was not found.", S(requestId));
    if (strcmp(conf.mode, "invitation") && !passOk(account(r->user), password)) return fail(msg, "The password of %s is incorrect.", r->user);
    strcpy(r->state, "dropped");
    stamp(time(NULL), r->last);
    klog(0, "request %s dropped", r->rid);
    save();
    return done(msg);
}

API int deleteRequest(const char *requestId, uint16_t *msg)
{
    Request *r = findReq(requestId);
    if (!r) return fail(msg, "The request %.255s was not found.", S(requestId));
    klog(0, "request %s deleted", r->rid);
    memmove(r, r + 1, (size_t)(req + --nreq - r) * sizeof *r);
    save();
    return done(msg);
}

API int entryDevice(const char *requestId, const char *password, uint16_t *msg)
{
    return issue(requestId, password, NULL, NULL, msg);
}

API int entryDevicePlus(const char *requestId, const char *password, RemoveSignatureFn removeSignature, MessageBoxFn messageBox, uint16_t *msg)
{
    return issue(requestId, password, removeSignature, messageBox, msg);
}

/* the code must be that of the account the logon info names; the invitation approves the request it
   makes, or the one it keeps, which moves to the end of the list, where setDeviceNote's caller looks */
API int acceptInvitation(const char *logonInfo, const char *code, char *info, uint16_t *msg)
{
    char f[3][256] = { "", "", "" };
    static const char *keys[3] = { "\"userId\":\"", "\"host\":\"", "\"type\":\"" };
    const char *p;
    Account *a;
    Request *r = NULL;
    Buf b = { "{", 1 };
    int i;
    size_t n;
    for (i = 0; i < 3; i++)
        if ((p = strstr(S(logonInfo), keys[i])))
            for (p += strlen(keys[i]), n = 0; *p && *p != '"' && n < 255; p++) f[i][n++] = *p == '\\' && p[1] ? *++p : *p;
    a = account(f[0]);
    if (a && *a->code && !strcmp(a->code, S(code))) {
        r = newestReq(f[1], a->id, f[2]);
        if (!r || (strcmp(r->state, "requested") && strcmp(r->state, "approved"))) r = addReq(f[1], a, f[2], "", "approved", "");
        else {
            Request kept = *r;
            memmove(r, r + 1, (size_t)(req + nreq - 1 - r) * sizeof *r);
            r = &req[nreq - 1];
            *r = kept;
            strcpy(r->state, "approved");
            stamp(time(NULL), r->last);
            save();
        }
    }
    js(&b, "state", r ? r->state : ""); js(&b, "device.note.title", r ? a->title : ""); js(&b, "device.note.value", r ? r->note : "");
    add(&b, "}");
    put8(info, CAP_LOGON, b.s);
    return r ? done(msg) : fail(msg, a ? "The invitation code is not valid." : "The user %s is not known.", f[0]);
}

API void getCertificateDetail(int machineStore, const char *certificateId, char *out)
{
    Cert *c = findCert(certificateId);
    Buf b;
    detailJson(&b, c && !strcmp(c->type, machineStore ? "Computer" : "User") ? c : NULL, certificateId, machineStore);
    put8(out, CAP_DETAIL, b.s);
}

API int64_t getCertificateInfoCount(void) { load(); return ncert; }

API int64_t getCertificateInfoLength_byIndex(uint32_t index)
{
    Buf b;
    if (index >= (uint32_t)ncert) return 1;
    certJson(&b, &cert[index]);
    return (int64_t)b.n + 1;
}

API void getCertificateInfo_byIndex(uint32_t index, char *out)
{
    Buf b = { "", 0 };
    if (index < (uint32_t)ncert) certJson(&b, &cert[index]);
    put8(out, b.n + 1, b.s);
}

API void deleteCertificate(const char *certificateId)
{
    Cert *c = findCert(certificateId);
    if (!c) { klog(1, "deleteCertificate: %s not found", S(certificateId)); return; }
    klog(0, "certificate %s of %s deleted", c->id, c->cn);
    memmove(c, c + 1, (size_t)(cert + --ncert - c) * sizeof *c);
    save();
}

API void displayCertificate(const char *certificateId)
{
    Cert *c = findCert(certificateId);
    Buf b;
    detailJson(&b, c, certificateId, c && !strcmp(c->type, "Computer"));
    klog(0, "certificate %s", b.s);
}

API void getSettingNotifyDefaultValue(uint8_t *isExpired, uint8_t *willExpire, int32_t *days)
{
    load();
    *isExpired = (uint8_t)nexp; *willExpire = (uint8_t)nwill; *days = (int32_t)ndays;
}

API void setSettingNotifyDefaultValue(int isExpired, int willExpire, int64_t days)
{
    load();
    nexp = isExpired != 0; nwill = willExpire != 0; ndays = (long)days;
    klog(0, "notification defaults: expired %d, will expire %d, %ld days", nexp, nwill, ndays);
    save();
}

/* as set, and applied to every installed certificate */
API void updateSettingNotifyDefaultValue(int isExpired, int willExpire, int64_t days)
{
    int i;
    setSettingNotifyDefaultValue(isExpired, willExpire, days);
    for (i = 0; i < ncert; i++) { cert[i].nexp = nexp; cert[i].nwill = nwill; cert[i].days = ndays; }
    save();
}

API uint8_t getNotUseProxyServerFlag(void) { load(); return (uint8_t)noproxy; }
API void setNotUseProxyServerFlag(int notUse) { load(); noproxy = notUse != 0; klog(0, "no proxy: %d", noproxy); save(); }
API uint8_t getUseSameKeySetFlag(void) { load(); return (uint8_t)samekey; }
API void setUseSameKeySetFlag(int use) { load(); samekey = use != 0; klog(0, "same key set: %d", samekey); save(); }

API int getVersion(char *out) { put8(out, CAP_VER, VERSION); return 1; }

API void getSystemInformation(char *out)
{
    char name[256] = "", serial[256] = "", vendor[256] = "";
    Buf b = { "{", 1 };
#ifdef _WIN32
    CP(name, getenv("COMPUTERNAME"));
#else
    if (gethostname(name, sizeof name - 1)) name[0] = 0;
    readline("/sys/class/dmi/id/product_serial", serial, sizeof serial);
    readline("/sys/class/dmi/id/sys_vendor", vendor, sizeof vendor);
#endif
    js(&b, "computer name", name); js(&b, "serial number", serial); js(&b, "vendor name", vendor); add(&b, "}");
    put8(out, CAP_SYS, b.s);
}

/* one address of getMacAddress's list; false, and not added, when the list is full */
static int macEntry(Buf *b, const char *mac, const char *ip, int loopback, const char *description, const char *name)
{
    size_t mark = b->n;
    add(b, "%s{", sep(b));
    js(b, "macAddress", mac); js(b, "IPaddress", ip); js(b, "type", loopback ? "loopback" : "ethernet");
    js(b, "description", description); js(b, "name", name);
    add(b, "}");
    if (b->n + 2 < CAP_MAC) return 1;
    b->n = mark;
    return 0;
}

API void getMacAddress(char *out)
{
    Buf b = { "[", 1 };
    int room = 1;
#ifdef _WIN32
    ULONG size = 16384, flags = GAA_FLAG_SKIP_ANYCAST | GAA_FLAG_SKIP_MULTICAST | GAA_FLAG_SKIP_DNS_SERVER, rc;
    IP_ADAPTER_ADDRESSES *list = malloc(size), *i;
    if ((rc = GetAdaptersAddresses(AF_UNSPEC, flags, NULL, list, &size)) == ERROR_BUFFER_OVERFLOW) {
        free(list);
        list = malloc(size);
        rc = GetAdaptersAddresses(AF_UNSPEC, flags, NULL, list, &size);
    }
    for (i = rc == NO_ERROR ? list : NULL; i && room; i = i->Next) {
        IP_ADAPTER_UNICAST_ADDRESS *u;
        char mac[64] = "", description[512], name[512];
        ULONG k;
        for (k = 0; k < i->PhysicalAddressLength && k < 8; k++) snprintf(mac + strlen(mac), 4, "%s%02x", k ? ":" : "", i->PhysicalAddress[k]);
        from16(description, sizeof description, (const uint16_t *)i->Description);
        from16(name, sizeof name, (const uint16_t *)i->FriendlyName);
        for (u = i->FirstUnicastAddress; u && room; u = u->Next) {
            SOCKADDR *sa = u->Address.lpSockaddr;
            char ip[64] = "";
            inet_ntop(sa->sa_family, sa->sa_family == AF_INET ? (void *)&((SOCKADDR_IN *)sa)->sin_addr : (void *)&((SOCKADDR_IN6 *)sa)->sin6_addr, ip, sizeof ip);
            room = macEntry(&b, mac, ip, i->IfType == IF_TYPE_SOFTWARE_LOOPBACK, description, name);
        }
    }
    free(list);
#else
    struct ifaddrs *list, *i;
    if (!getifaddrs(&list)) {
        for (i = list; i && room; i = i->ifa_next) {
            int family = i->ifa_addr ? i->ifa_addr->sa_family : 0;
            char ip[64] = "", mac[64], path[320];
            if (family != AF_INET && family != AF_INET6) continue;
            getnameinfo(i->ifa_addr, family == AF_INET ? sizeof(struct sockaddr_in) : sizeof(struct sockaddr_in6), ip, sizeof ip, NULL, 0, NI_NUMERICHOST);
            snprintf(path, sizeof path, "/sys/class/net/%.255s/address", i->ifa_name);
            readline(path, mac, sizeof mac);
            room = macEntry(&b, mac, ip, i->ifa_flags & IFF_LOOPBACK, "", i->ifa_name);
        }
        freeifaddrs(list);
    }
#endif
    b.s[b.n] = 0;
    add(&b, "]");
    put8(out, CAP_MAC, b.s);
}

API void outputDiagReport(void)
{
    char path[512], t[24];
    FILE *f;
    Buf b;
    int i;
    load();
    snprintf(path, sizeof path, "%.400s" SEP "KeyManagerCtrl-diag-%d.txt", tmpdir(), (int)getpid());
    if (!(f = fopen(path, "w"))) { klog(1, "could not write the diagnostic report %s", path); return; }
    fprintf(f, "KeyManagerCtrl %s, %s\nservice %s:%u, mode %s, CA certificate %s\n", VERSION, stamp(time(NULL), t),
            conf.host, conf.port, conf.mode, caTrusted ? "trusted" : "not trusted");
    fprintf(f, "notify: expired %d, will expire %d, %ld days; no proxy %d; same key set %d\n", nexp, nwill, ndays, noproxy, samekey);
    for (i = 0; i < nreq; i++) { reqJson(&b, &req[i]); fprintf(f, "request %s\n", b.s); }
    for (i = 0; i < ncert; i++) { certJson(&b, &cert[i]); fprintf(f, "certificate %s\n", b.s); }
    fclose(f);
    klog(0, "diagnostic report written to %s", path);
}
