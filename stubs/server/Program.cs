// Stand-in for the app's backend server: the endpoints the app calls (shared/notes/E-network.md §2), served from seed.json with state in memory.
//
// Settings (environment variables):
//   APP_SERVER_URL   where it listens, also the base of every file and image URL it hands out (default http://127.0.0.1:5080/)
//   SERVER_SEED      the seed file (default seed.json beside the program); score files are read from scores/ beside it
//   SERVER_IS_REVIEW, SERVER_IS_NOTICE, SERVER_IS_SUPPORT_WX_PAY   override the values `start` takes from the seed
//   SERVER_SMS_CODE  a fixed SMS code (default: a random 6-digit code per `txsms`); the code is printed as "[sms] ..."
//   SERVER_TEST_ADMIN=1  maps the test-only routes below. They are not part of the app's API and do not exist otherwise:
//       POST /test/set_vip   fields: phone or uid, vip_type (1 member, 2 trial, 3 lifetime; 0 = none; default 1),
//                            days (default 30). Creates the user when a new phone is given. The only way to a VIP user:
//                            payment/create makes an unpaid order and nothing here ever marks it paid.
//       GET  /test/sms_code?phone=P   the last code sent to P.
// Conventions: every API reply is HTTP 200 JSON {"error":0,"msg":..,"message":..,"data":..}; an app-level error has a
// non-zero "error" (1001 not signed in, 1002 bad input, 1003 wrong code, 1004 not found). The user is the one whose token
// comes in the "token" header (API_CONTRACT.md), or "Authorization", or a "token" query/form field. Pages are 0-based.
// The "instrument" header (4 piano, 5 guzheng, 6 drum) picks the library: guzheng for 5, piano otherwise.
// Each request is logged to stdout as "METHOD path?query".
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

string Env(string k) => Environment.GetEnvironmentVariable(k) ?? "";
string baseUrl = Env("APP_SERVER_URL") is { Length: > 0 } u0 ? u0 : "http://127.0.0.1:5080/";
if (!baseUrl.EndsWith("/")) baseUrl += "/";
var baseUri = new Uri(baseUrl);
string seedPath = Path.GetFullPath(Env("SERVER_SEED") is { Length: > 0 } sp ? sp : Path.Combine(AppContext.BaseDirectory, "seed.json"));
string scoreDir = Path.Combine(Path.GetDirectoryName(seedPath)!, "scores");
var seed = JsonNode.Parse(File.ReadAllText(seedPath))!.AsObject();
var st = new State(seed);
var jsonOpts = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
byte[] blankPng = Png.Blank(16, 16, 0xE0);
bool? Flag(string k) => Env(k).ToLowerInvariant() switch { "1" or "true" or "yes" => true, "0" or "false" or "no" => false, _ => null };

var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
builder.Logging.ClearProviders();
builder.WebHost.UseUrls(baseUri.GetLeftPart(UriPartial.Authority));
var app = builder.Build();
if (baseUri.AbsolutePath != "/") app.UsePathBase(baseUri.AbsolutePath.TrimEnd('/'));
app.Use(async (ctx, next) =>
{
    string path = ctx.Request.Path.Value ?? "/";
    Console.WriteLine($"{ctx.Request.Method} {path.TrimStart('/')}{Uri.UnescapeDataString(ctx.Request.QueryString.Value ?? "")}");
    if (path.Length > 1 && path.EndsWith('/')) ctx.Request.Path = path.TrimEnd('/');   // "like/like/" and "like/like" alike
    await next();
});
app.UseRouting();

string Url(string rel) => baseUrl + rel.TrimStart('/');
string AbsUrl(string s) => s.StartsWith("/") ? Url(s) : s;
JsonObject Ok(JsonNode? data, string msg = "ok") => new() { ["error"] = 0, ["msg"] = msg, ["message"] = msg, ["data"] = data };
// "data":{} on errors too: PayHelper tests data.IsNull before error and would hide the message.
JsonObject Err(int code, string msg) => new() { ["error"] = code, ["msg"] = msg, ["message"] = msg, ["data"] = new JsonObject() };
JsonArray Arr(IEnumerable<JsonNode?> items) => new(items.ToArray());

void Api(string method, string path, Func<Req, JsonObject> handler, bool needUser = false)
{
    app.MapMethods(path, new[] { method }, async (HttpContext ctx) =>
    {
        IFormCollection? form = ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : null;
        JsonObject res;
        lock (st)
        {
            var r = new Req(ctx, form, st);
            if (needUser && r.User == null) res = Err(1001, "请先登录");
            else
            {
                try { res = handler(r); }
                catch (ApiError e) { res = Err(e.Code, e.Message); }
            }
        }
        ctx.Response.ContentType = "application/json; charset=utf-8";
        await ctx.Response.WriteAsync(res.ToJsonString(jsonOpts));
    });
}

// ---- shapes -------------------------------------------------------------------------------------------------
JsonObject ScoreItem(JsonNode s, User? u)
{
    string id = J.S(s, "_id");
    return new()
    {
        ["_id"] = id, ["name"] = J.S(s, "name"), ["author"] = J.S(s, "author"), ["hot"] = J.I(s, "hot"),
        ["cover"] = Url($"files/img/score-{id}.png"), ["is_vip"] = J.I(s, "is_vip"),
        ["is_collected"] = u != null && u.LikedScores.Contains(id), ["ralvebex"] = Url($"files/ralvebex/{id}.ralvebex"),
    };
}
JsonObject CollectionItem(JsonNode c, User? u)
{
    string id = J.S(c, "_id");
    return new()
    {
        ["_id"] = id, ["name"] = J.S(c, "name"), ["author"] = J.S(c, "author"), ["hot"] = J.I(c, "hot"),
        ["cover"] = Url($"files/img/collection-{id}.png"), ["is_vip"] = J.I(c, "is_vip"),
        ["is_collected"] = u != null && u.LikedCollections.Contains(id),
    };
}
bool IsVip(User u) => u.VipType > 0 && u.VipEnd > DateTimeOffset.UtcNow.ToUnixTimeSeconds();
JsonObject UserJson(User u)
{
    bool vip = IsVip(u);
    return new()
    {
        ["uid"] = u.Uid, ["username"] = u.Name, ["user_name"] = u.Name, ["avatar_url"] = u.Avatar ?? Url($"files/img/avatar-{u.Uid}.png"),
        ["phone"] = u.Phone, ["is_vip"] = vip ? 1 : 0, ["is_receive"] = u.IsReceive,
        ["hello_word"] = J.S(seed["hello_word"], vip ? u.VipType.ToString() : "0"),
        ["vip_info"] = new JsonObject { ["vip_type"] = vip ? u.VipType : 0, ["end_time"] = vip ? u.VipEnd.ToString() : "0" },
    };
}
(JsonArray, JsonObject) Paged(IEnumerable<JsonNode> all, Req r)
{
    int size = J.I(seed, "page_size") is > 0 and var n ? n : 10;
    int page = Math.Max(0, r.Int("page"));
    var list = all.ToList();
    return (Arr(list.Skip(page * size).Take(size)), new JsonObject { ["total"] = list.Count, ["page"] = page, ["size"] = size });
}
JsonObject OkPaged(JsonNode data, JsonObject paging) { var o = Ok(data); o["paging"] = paging; return o; }

// ---- seed queries -------------------------------------------------------------------------------------------
IEnumerable<JsonNode> Items(string kind, Req r, int? type, string? cat) =>
    seed[kind]!.AsArray().Select(x => x!).Where(x => J.S(x, "inst") == r.Inst && (type == null || J.I(x, "type") == type)
        && (string.IsNullOrEmpty(cat) || cat == "recommend" || J.S(x, "category") == cat));
JsonNode? Find(string kind, string id) => seed[kind]!.AsArray().FirstOrDefault(x => J.S(x, "_id") == id);
JsonArray Categories(Req r, int type) =>
    seed["categories"]?[r.Inst] is JsonArray a && type >= 0 && type < a.Count ? (JsonArray)a[type]!.DeepClone() : new JsonArray();
string CategoryText(JsonNode c) =>
    seed["categories"]?[J.S(c, "inst")]?[J.I(c, "type")]?.AsArray().FirstOrDefault(x => J.S(x, "value") == J.S(c, "category")) is JsonNode t
        ? J.S(t, "text") : J.S(c, "category");
// The category score/home means: "" (first load of a category page) is the type's first category, which the app then
// takes as its current one; "recommend" (the home page) and "" in the other lists mean all of the type.
string ListCategory(Req r, int type) { string cat = r.Get("category"); var cats = Categories(r, type); return cat == "" && cats.Count > 0 ? J.S(cats[0], "value") : cat; }

// ---- launch --------------------------------------------------------------------------------------------------
Api("GET", "start", r =>
{
    var s = seed["start"]!;
    int notice = Flag("SERVER_IS_NOTICE") is bool n ? (n ? 1 : 0) : (r.User?.ReadAll == true ? 0 : J.I(s, "is_notice"));
    return Ok(new JsonObject
    {
        ["is_review"] = Flag("SERVER_IS_REVIEW") ?? J.B(s, "is_review"),
        ["is_notice"] = notice,
        ["is_support_wx_pay"] = Flag("SERVER_IS_SUPPORT_WX_PAY") ?? J.B(s, "is_support_wx_pay"),
    });
});

// ---- library -------------------------------------------------------------------------------------------------
Api("GET", "score/home", r =>
{
    int type = r.Int("type");
    string cat = ListCategory(r, type);
    bool home = cat == "recommend";
    var (scores, paging) = Paged(Items("scores", r, type, cat).Select(s => ScoreItem(s, r.User)), r);
    int featured = J.I(seed, "featured") is > 0 and var f ? f : 6;
    return OkPaged(new JsonObject
    {
        ["scores"] = scores,
        ["collections"] = Arr(Items("collections", r, type, cat).Take(featured).Select(c => CollectionItem(c, r.User))),
        ["banners"] = home ? Arr(seed["banners"]!.AsArray().Where(b => J.S(b, "inst") == r.Inst).Select(b => new JsonObject
        {
            ["img_url"] = Url($"files/img/banner-{J.S(b, "banner_type")}.png"), ["banner_type"] = J.I(b, "banner_type"),
            ["extra"] = J.I(b, "banner_type") == 0 ? AbsUrl(J.S(b, "extra")) : J.S(b, "extra"),
        })) : new JsonArray(),
        ["categories"] = Categories(r, type),
    }, paging);
});
Api("GET", "score/collections", r =>
{
    int type = r.Int("type");
    var (data, paging) = Paged(Items("collections", r, type, r.Get("category")).Select(c => CollectionItem(c, r.User)), r);
    return OkPaged(data, paging);
});
Api("GET", "score", r =>
{
    int type = r.Int("type");
    var (data, paging) = Paged(Items("scores", r, type, r.Get("category")).Select(s => ScoreItem(s, r.User)), r);
    return OkPaged(data, paging);
});
Api("GET", "score/collections/{id}", r =>
{
    var c = Find("collections", r.Route("id")) ?? throw new ApiError(1004, "合集不存在");
    string id = J.S(c, "_id");
    var items = c["scores"]!.AsArray().Select(x => Find("scores", x!.ToString())).Where(s => s != null).Select(s => ScoreItem(s!, r.User));
    var (data, paging) = Paged(items, r);
    var o = CollectionItem(c, r.User);
    o["category"] = CategoryText(c);
    o["desc"] = J.S(c, "desc");
    o["collected"] = st.Users.Count(u => u.LikedCollections.Contains(id));
    o["score_ids"] = data;
    return OkPaged(o, paging);
});
Api("GET", "score/{id}", r =>
{
    var s = Find("scores", r.Route("id")) ?? throw new ApiError(1004, "曲谱不存在");
    s["hot"] = J.I(s, "hot") + 1;   // a play
    return Ok(ScoreItem(s, r.User));
});
Api("GET", "hot/search", r =>
{
    var h = seed["hot_search"]?[r.Inst];
    JsonArray Words(string k) => Arr((h?[k]?.AsArray() ?? new JsonArray()).Select(w => (JsonNode)new JsonObject { ["text"] = w!.ToString() }));
    return Ok(new JsonObject { ["collections"] = Words("collections"), ["scores"] = Words("scores") });
});
Api("GET", "score/search", r =>
{
    string text = r.Get("text").Trim();
    bool cols = r.Get("score_type") == "collections";
    bool Match(JsonNode x) => text.Length > 0 && (J.S(x, "name").Contains(text, StringComparison.OrdinalIgnoreCase)
                                                  || J.S(x, "author").Contains(text, StringComparison.OrdinalIgnoreCase));
    var found = Items(cols ? "collections" : "scores", r, null, null).Where(Match)
        .Select(x => cols ? CollectionItem(x, r.User) : ScoreItem(x, r.User));
    var (data, paging) = Paged(found, r);
    return OkPaged(data, paging);
});

// ---- favourites -----------------------------------------------------------------------------------------------
Api("GET", "like/like", r =>
{
    int likeType = r.Int("like_type", -1);
    string id = r.Get("item_id");
    if (likeType != 0 && likeType != 1) throw new ApiError(1002, "收藏类型错误");
    if (Find(likeType == 0 ? "collections" : "scores", id) == null) throw new ApiError(1004, "收藏的内容不存在");
    var set = likeType == 0 ? r.User!.LikedCollections : r.User!.LikedScores;
    bool now = !set.Remove(id);
    if (now) set.Insert(0, id);
    var o = Ok(new JsonObject { ["is_collected"] = now }, now ? "收藏成功" : "已取消收藏");
    return o;
}, needUser: true);
Api("GET", "like", r =>
{
    var u = r.User!;
    IEnumerable<JsonNode> Mine(string kind, List<string> ids) =>
        ids.Select(id => Find(kind, id)).Where(x => x != null && J.S(x, "inst") == r.Inst).Select(x => x!);
    return Ok(new JsonObject
    {
        ["collection"] = Arr(Mine("collections", u.LikedCollections).Select(c => CollectionItem(c, u))),
        ["score"] = Arr(Mine("scores", u.LikedScores).Select(s => ScoreItem(s, u))),
    });
}, needUser: true);

// ---- sign-in and profile ----------------------------------------------------------------------------------------
Api("POST", "txsms", r =>
{
    string phone = r.Get("phone").Trim();
    if (!System.Text.RegularExpressions.Regex.IsMatch(phone, @"^1\d{10}$")) throw new ApiError(1002, "手机号格式不正确");
    string code = Env("SERVER_SMS_CODE") is { Length: > 0 } fixedCode ? fixedCode : RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
    st.Codes[phone] = (code, DateTime.UtcNow.AddMinutes(10));
    Console.WriteLine($"[sms] +{(r.Get("zone") is { Length: > 0 } z ? z : "86")} {phone}: 您的验证码是 {code}，10分钟内有效");
    return Ok(new JsonObject(), "验证码已发送");
});
Api("POST", "login", r =>
{
    string phone = r.Get("phone").Trim(), code = r.Get("code").Trim();
    if (!st.Codes.TryGetValue(phone, out var sent) || sent.Code != code || sent.Until < DateTime.UtcNow)
        throw new ApiError(1003, "验证码错误或已过期");
    st.Codes.Remove(phone);
    var u = st.UserByPhone(phone, create: true)!;
    string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
    st.Tokens[token] = u;
    var data = UserJson(u);
    data["token"] = token;
    Console.WriteLine($"[login] uid {u.Uid} phone {phone}");
    return Ok(data, "登录成功");
});
void CheckUid(Req r, string field)
{
    string given = r.Get(field);
    if (given != "" && given != r.User!.Uid.ToString()) throw new ApiError(1002, "用户不匹配");
}
Api("GET", "me", r => Ok(UserJson(r.User!)), needUser: true);
Api("POST", "user/username", r =>
{
    CheckUid(r, "god");
    string name = r.Get("username").Trim();
    if (name.Length == 0 || name.Length > 20) throw new ApiError(1002, "昵称长度应为1-20个字");
    r.User!.Name = name;
    return Ok(new JsonObject { ["username"] = name }, "修改成功");
}, needUser: true);
Api("POST", "user/avatar", r =>
{
    CheckUid(r, "uid");
    var file = r.Form?.Files.GetFile("file") ?? r.Form?.Files.FirstOrDefault();
    if (file == null || file.Length == 0) throw new ApiError(1002, "没有收到图片");
    var ms = new MemoryStream();
    file.CopyTo(ms);
    byte[] img = ms.ToArray();
    bool png = img.Length > 8 && img[0] == 0x89 && img[1] == 'P', jpg = img.Length > 3 && img[0] == 0xFF && img[1] == 0xD8;
    if (!png && !jpg) throw new ApiError(1002, "图片格式不支持");
    string ext = png ? ".png" : ".jpg";
    string name = $"{r.User!.Uid}-{++st.AvatarSeq}{ext}";   // a new URL each time, so image caches don't keep the old one
    st.Avatars[name] = img;
    r.User.Avatar = Url("files/avatar/" + name);
    return Ok(new JsonObject { ["avatar_url"] = r.User.Avatar }, "修改成功");
}, needUser: true);
Api("POST", "message/is_receive", r =>
{
    CheckUid(r, "uid");
    r.User!.IsReceive = r.User.IsReceive == 1 ? 0 : 1;
    return Ok(new JsonObject { ["is_receive"] = r.User.IsReceive }, "设置成功");
}, needUser: true);
Api("POST", "complaint", r =>
{
    string title = r.Get("title"), content = r.Get("content");
    if (title.Trim().Length == 0 && content.Trim().Length == 0) throw new ApiError(1002, "请填写反馈内容");
    if (content.Length > 500) throw new ApiError(1002, "反馈内容不能超过500字");
    st.Complaints.Add((r.User?.Uid ?? 0, title, content));
    Console.WriteLine($"[complaint] uid {r.User?.Uid ?? 0} [{title}] {content}");
    return Ok(new JsonObject(), "提交成功");
});

// ---- messages ---------------------------------------------------------------------------------------------------
Api("GET", "message/message_index", r => Ok(Arr(seed["messages"]!.AsArray().Select(m =>
{
    var o = m!.DeepClone().AsObject();
    o["url"] = AbsUrl(J.S(m, "url"));
    o["is_read"] = r.User!.ReadAll;
    return (JsonNode)o;
}))), needUser: true);
Api("POST", "message/set_read", r => { r.User!.ReadAll = true; return Ok(new JsonObject()); }, needUser: true);

// ---- membership ----------------------------------------------------------------------------------------------------
Api("GET", "goods/get_goods", r => Ok(Arr(seed["goods"]!.AsArray().Select(g => (JsonNode)new JsonObject
{
    ["_id"] = J.S(g, "_id"), ["name"] = J.S(g, "name"), ["original_price"] = J.I(g, "original_price"),
    ["price"] = J.I(g, "price"), ["reminder"] = J.S(g, "reminder"),
}))));
Api("POST", "payment/create", r =>
{
    var g = Find("goods", r.Get("goods")) ?? throw new ApiError(1004, "商品不存在");
    string channel = r.Get("channel");
    if (channel != "alipay" && channel != "wx") throw new ApiError(1002, "不支持的支付方式");
    var now = DateTimeOffset.UtcNow;
    string orderNo = now.ToString("yyyyMMddHHmmss") + (++st.OrderSeq).ToString("D4");
    var order = new JsonObject
    {
        ["id"] = "ch_" + Convert.ToHexString(RandomNumberGenerator.GetBytes(12)).ToLowerInvariant(), ["object"] = "charge",
        ["livemode"] = false, ["paid"] = false, ["app"] = "app_standin", ["channel"] = channel, ["order_no"] = orderNo,
        ["amount"] = J.I(g, "price"), ["currency"] = "cny", ["subject"] = J.S(g, "name"), ["body"] = J.S(g, "name"),
        ["goods"] = J.S(g, "_id"), ["phone"] = r.Get("phone"), ["created"] = now.ToUnixTimeSeconds(),
        ["time_expire"] = now.AddHours(1).ToUnixTimeSeconds(), ["credential"] = new JsonObject { ["object"] = "credential" },
        ["extra"] = new JsonObject(),
    };
    r.User!.Orders.Add(order);
    Console.WriteLine($"[pay] order {orderNo} uid {r.User.Uid} {J.S(g, "name")} {J.I(g, "price")} fen via {channel}: unpaid");
    return Ok(order);
}, needUser: true);

// ---- rankings -------------------------------------------------------------------------------------------------------
Api("POST", "ranking/scores", r =>
{
    string id = r.Get("score_id").Trim();
    if (Find("scores", id) == null) throw new ApiError(1004, "曲谱不存在");
    var board = st.Board("score:" + id);
    int mine = board[r.User!.Uid] = Math.Max(board.GetValueOrDefault(r.User.Uid), Math.Max(0, r.Int("score")));
    return Ok(new JsonObject
    {
        ["ranking"] = 1 + board.Count(e => e.Value > mine), ["score"] = mine, ["score_max"] = board.Values.Max(),
        ["qr_code"] = Url("files/img/qr-code.png"),
    });
}, needUser: true);
JsonArray Levels(string pid) =>
    J.S(seed["game"], "pid") == pid ? seed["game"]!["levels"]!.AsArray() : throw new ApiError(1004, "游戏不存在");
Api("POST", "ranking/get_info", r =>
{
    string pid = r.Get("pid");
    return Ok(Arr(Levels(pid).Select(l => (JsonNode)new JsonObject
    {
        ["clock"] = r.User != null && r.User.Unlocked.Contains($"{pid}:{J.I(l, "id")}") ? 0 : J.I(l, "clock"),
        ["name"] = J.S(l, "name"),
        ["my_score_max"] = r.User == null ? 0 : st.Board($"ball:{pid}:{J.I(l, "id")}").GetValueOrDefault(r.User.Uid),
        ["environment_type"] = J.I(l, "environment_type"), ["pid"] = pid, ["id"] = J.I(l, "id"),
        ["score"] = new JsonArray(new JsonObject
        {
            ["ralvebex"] = Url($"files/ralvebex/level-{pid}-{J.I(l, "id")}.ralvebex"), [".track_index"] = J.I(l, "track_index"),
        }),
    })));
});
Api("POST", "ranking/set_info", r =>
{
    string pid = r.Get("pid");
    var levels = Levels(pid).ToList();
    int id = r.Int("id");
    int at = levels.FindIndex(l => J.I(l, "id") == id);
    if (at < 0) throw new ApiError(1004, "关卡不存在");
    var u = r.User!;
    var board = st.Board($"ball:{pid}:{id}");
    int mine = board[u.Uid] = Math.Max(board.GetValueOrDefault(u.Uid), Math.Max(0, r.Int("score")));
    bool unlocked = false;
    if (r.Get("is_unlock") == "1" && at + 1 < levels.Count) unlocked = u.Unlocked.Add($"{pid}:{J.I(levels[at + 1], "id")}");
    var o = Ok(null, unlocked ? "解锁成功" : "ok");
    var result = new JsonObject
    {
        ["score_location"] = 1 + board.Count(e => e.Value > mine), ["score"] = mine, ["score_max"] = board.Values.Max(),
        ["qr_code"] = Url("files/img/qr-code.png"),
    };
    foreach (var kv in result) o[kv.Key] = kv.Value!.DeepClone();   // the app reads these at the root
    o["data"] = result;
    return o;
}, needUser: true);

// ---- files ---------------------------------------------------------------------------------------------------------
app.MapGet("files/ralvebex/{name}", (string name) =>
{
    string stem = Path.GetFileNameWithoutExtension(name);
    string? file;
    lock (st)
    {
        file = Find("scores", stem) is JsonNode s ? J.S(s, "file")
            : seed["game"]!["levels"]!.AsArray().FirstOrDefault(l => $"level-{J.S(seed["game"], "pid")}-{J.I(l, "id")}" == stem) is JsonNode l
                ? J.S(l, "file") : null;
    }
    string? path = file == null ? null : Path.Combine(scoreDir, Path.GetFileName(file));
    return path != null && File.Exists(path) ? Results.File(path, "text/plain; charset=utf-8") : Results.NotFound();
});
app.MapGet("files/img/{name}", (string name) => Results.Bytes(blankPng, "image/png"));
app.MapGet("files/avatar/{name}", (string name) =>
{
    byte[]? bytes;
    lock (st) bytes = st.Avatars.GetValueOrDefault(name);
    return bytes == null ? Results.NotFound() : Results.Bytes(bytes, name.EndsWith(".jpg") ? "image/jpeg" : "image/png");
});
app.MapGet("files/page/{name}", (string name) => Results.Content(      // the pages that banner and message links open
    $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"></head><body><h1>{System.Net.WebUtility.HtmlEncode(name)}</h1></body></html>",
    "text/html; charset=utf-8"));

// ---- test-only (SERVER_TEST_ADMIN=1) -----------------------------------------------------------------------------------
if (Env("SERVER_TEST_ADMIN") == "1")
{
    Api("POST", "test/set_vip", r =>
    {
        User? u = r.Get("phone") is { Length: > 0 } phone ? st.UserByPhone(phone, create: true)
            : st.Users.FirstOrDefault(x => x.Uid.ToString() == r.Get("uid"));
        if (u == null) throw new ApiError(1004, "用户不存在");
        int type = r.Int("vip_type", 1), days = r.Int("days", 30);
        u.VipType = type;
        u.VipEnd = type == 0 ? 0 : type == 3 ? 4102444800 : DateTimeOffset.UtcNow.AddDays(days).ToUnixTimeSeconds();
        Console.WriteLine($"[test] uid {u.Uid} vip_type {type} until {u.VipEnd}");
        return Ok(UserJson(u));
    });
    Api("GET", "test/sms_code", r =>
        st.Codes.TryGetValue(r.Get("phone"), out var c) ? Ok(new JsonObject { ["code"] = c.Code }) : throw new ApiError(1004, "没有验证码"));
}

app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine($"[server] listening on {baseUrl} (seed {seedPath})"));
app.Run();

// ---- state ---------------------------------------------------------------------------------------------------------
class ApiError(int code, string message) : Exception(message) { public int Code = code; }

static class J
{
    public static string S(JsonNode? n, string k) => n?[k]?.ToString() ?? "";
    public static int I(JsonNode? n, string k) => double.TryParse(S(n, k), System.Globalization.CultureInfo.InvariantCulture, out var d) ? (int)d : 0;
    public static bool B(JsonNode? n, string k) => S(n, k) is "true" or "1";
}

class User
{
    public int Uid, IsReceive = 1, VipType;
    public long VipEnd;
    public string Phone = "", Name = "";
    public string? Avatar;
    public bool ReadAll;
    public List<string> LikedScores = new(), LikedCollections = new();   // newest first
    public HashSet<string> Unlocked = new();                             // "pid:levelId"
    public List<JsonObject> Orders = new();
}

class State
{
    public List<User> Users = new();
    public Dictionary<string, User> Tokens = new();
    public Dictionary<string, (string Code, DateTime Until)> Codes = new();
    public Dictionary<string, Dictionary<int, int>> Boards = new();      // "score:<id>" / "ball:<pid>:<level>" -> uid -> best
    public Dictionary<string, byte[]> Avatars = new();
    public List<(int Uid, string Title, string Content)> Complaints = new();
    public int AvatarSeq, OrderSeq;

    public State(JsonObject seed)
    {
        string pid = J.S(seed["game"], "pid");
        foreach (var s in seed["users"]?.AsArray() ?? new JsonArray())
        {
            var u = new User { Uid = J.I(s, "uid"), Phone = J.S(s, "phone"), Name = J.S(s, "name") };   // never VIP: only /test/set_vip makes one
            foreach (var kv in s!["ball"]?.AsObject() ?? new JsonObject()) Board($"ball:{pid}:{kv.Key}")[u.Uid] = (int)kv.Value!;
            foreach (var kv in s["ranking"]?.AsObject() ?? new JsonObject()) Board("score:" + kv.Key)[u.Uid] = (int)kv.Value!;
            Users.Add(u);
        }
    }

    public Dictionary<int, int> Board(string key) => Boards.TryGetValue(key, out var b) ? b : Boards[key] = new();

    public User? UserByPhone(string phone, bool create)
    {
        var u = Users.FirstOrDefault(x => x.Phone == phone);
        if (u == null && create)
        {
            u = new User { Uid = Users.Select(x => x.Uid).DefaultIfEmpty(10000).Max() + 1, Phone = phone, Name = "用户" + phone[^4..] };
            Users.Add(u);
        }
        return u;
    }
}

class Req(HttpContext ctx, IFormCollection? form, State st)
{
    public IFormCollection? Form => form;
    public string Get(string k) => ctx.Request.Query.TryGetValue(k, out var q) ? q.ToString()
        : form != null && form.TryGetValue(k, out var f) ? f.ToString() : "";
    public int Int(string k, int def = 0) => int.TryParse(Get(k), out var v) ? v : def;
    public string Route(string k) => ctx.Request.RouteValues[k]?.ToString() ?? "";
    public string Inst => ctx.Request.Headers["instrument"].ToString() == "5" ? "guzheng" : "piano";

    public User? User
    {
        get
        {
            string t = ctx.Request.Headers["token"].ToString();
            if (t == "") t = ctx.Request.Headers.Authorization.ToString().Replace("Bearer ", "").Trim();
            if (t == "") t = Get("token");
            return st.Tokens.GetValueOrDefault(t);
        }
    }
}

// A blank placeholder image: a grey square, a valid PNG made here (no image files are shipped).
static class Png
{
    public static byte[] Blank(int w, int h, byte grey)
    {
        var raw = new byte[(w * 3 + 1) * h];
        for (int y = 0; y < h; y++) Array.Fill(raw, grey, y * (w * 3 + 1) + 1, w * 3);   // filter byte 0 per row
        var z = new MemoryStream();
        using (var zs = new System.IO.Compression.ZLibStream(z, System.IO.Compression.CompressionLevel.Optimal, true)) zs.Write(raw);
        var png = new MemoryStream();
        png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
        var ihdr = new byte[13];
        BE(ihdr, 0, (uint)w); BE(ihdr, 4, (uint)h); ihdr[8] = 8; ihdr[9] = 2;   // 8-bit RGB
        Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", Array.Empty<byte>());
        return png.ToArray();
    }
    static void BE(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
    static void Chunk(Stream s, string type, byte[] data)
    {
        var head = new byte[8];
        BE(head, 0, (uint)data.Length);
        Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
        s.Write(head); s.Write(data);
        uint crc = 0xFFFFFFFF;
        foreach (byte b in head.Skip(4).Concat(data))
        {
            crc ^= b;
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
        }
        var tail = new byte[4];
        BE(tail, 0, ~crc);
        s.Write(tail);
    }
}
