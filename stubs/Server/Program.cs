// Stand-in for the app's backend: a local HTTP program on 127.0.0.1 that answers every URL the app builds
// (DataTransferURL, under <base>/api) from its own in-memory store, seeded from seed.json.
// Settings: BRIRATIX_SERVER_URL (listen address, default http://127.0.0.1:5080; port 0 picks a free port),
// BRIRATIX_AUTH_KEY (the X-Authorization key, default the app's), BRIRATIX_SERVER_SEED (seed file).
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using briraTix.Server;

var url = Environment.GetEnvironmentVariable("BRIRATIX_SERVER_URL") ?? "http://127.0.0.1:5080";
var key = Environment.GetEnvironmentVariable("BRIRATIX_AUTH_KEY") ?? "YOUR_CONSTANT_KEY";
var db = Store.Load(Environment.GetEnvironmentVariable("BRIRATIX_SERVER_SEED") ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
const string DateFormat = "yyyy-MM-dd HH:mm:ss";

var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
builder.Logging.ClearProviders();
builder.WebHost.UseUrls(url);
var app = builder.Build();
app.Use(async (c, next) =>
{
	await next();
	Console.WriteLine($"{c.Request.Method} {c.Request.Path} {c.Response.StatusCode}");
});

bool Authorized(string header)
{
	try
	{
		var parts = Encoding.UTF8.GetString(Convert.FromBase64String(header)).Split(':');
		return parts.Length == 2 && Math.Abs(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - long.Parse(parts[1])) <= 300
			&& parts[0] == Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(parts[1] + key)));
	}
	catch (Exception)
	{
		return false;
	}
}

string Envelope(object result)
{
	var reply = result as Reply ?? new Reply(result);
	var data = JsonSerializer.SerializeToNode(reply.Data, Store.Json);
	var response = reply.Direct ? data.AsObject() : new JsonObject { ["data"] = data };
	response["dateTime"] = FormatDate(DateTime.Now);
	response["type"] = reply.Type;
	return new JsonObject { ["response"] = response }.ToJsonString();
}

async Task<IResult> Run(HttpContext c, Func<Req, object> handler)
{
	var body = await new StreamReader(c.Request.Body).ReadToEndAsync();
	try
	{
		if (!Authorized(c.Request.Headers["X-Authorization"]))
			throw new Fail(401);
		var r = new Req(c, string.IsNullOrWhiteSpace(body) ? null : JsonNode.Parse(body));
		lock (db)
		{
			var result = handler(r);
			return result is FileReply file ? Results.Bytes(file.Data, file.Mime) : Results.Text(Envelope(result), "application/json");
		}
	}
	catch (Fail e)
	{
		return Results.StatusCode(e.Code);
	}
	catch (Exception e) when (e is JsonException or FormatException or InvalidOperationException or NullReferenceException or ArgumentException or OverflowException)
	{
		Console.Error.WriteLine($"{c.Request.Path}: {e.Message}");
		return Results.StatusCode(400);
	}
}

void Get(string path, Func<Req, object> handler) => app.MapGet("/api" + path, (Func<HttpContext, Task<IResult>>)(c => Run(c, handler)));
void Post(string path, Func<Req, object> handler) => app.MapPost("/api" + path, (Func<HttpContext, Task<IResult>>)(c => Run(c, handler)));

string FormatDate(DateTime? d) => d?.ToString(DateFormat, CultureInfo.InvariantCulture) ?? "";
string Img(Req r, string name) => $"{r.Base}/api/files/images/{name}.png";
string Video(Req r, string name) => name == null ? "" : $"{r.Base}/api/files/videos/{name}";
User UserByEmail(string email) => db.ByEmail(email) ?? throw new Fail(404);
User UserById(string id) => db.users.FirstOrDefault(u => u.id == id) ?? throw new Fail(404);
Song SongById(string id) => db.Song(id) ?? throw new Fail(404);
bool Has(string text, params string[] fields) => fields.Any(f => f != null && f.Contains(text.Trim(), StringComparison.OrdinalIgnoreCase));
bool Same(string a, string b) => string.Equals((a ?? "").Trim(), (b ?? "").Trim(), StringComparison.OrdinalIgnoreCase);
bool Older(string a, string b) => Version.TryParse(a, out var va) && Version.TryParse(b, out var vb) && va < vb;
int Minutes(int seconds) => (int)Math.Round(seconds / 60.0);
IEnumerable<T> Take<T>(IEnumerable<T> list, string n) => int.Parse(n) > 0 ? list.Take(int.Parse(n)) : list;
IEnumerable<Request> Voted(User u) => db.requests.Where(q => q.votes.ContainsKey(u.email));

object SongJson(Req r, Song s, User u, int notified = 0)
{
	var since = db.Library(u).TryGetValue(s.id, out var at) ? FormatDate(at) : "";
	return new
	{
		songId = s.id, artist = s.artist, language = s.language, lyricist = s.lyricist, movieName = s.movie, musicDirector = s.director, songName = s.name,
		albumArtURI = Img(r, "song_" + s.id), albumArtThumbnailURI = Img(r, "song_" + s.id + "_thumb"), version = s.version, genre = s.genre,
		flg_lesson = s.lesson, flg_album = db.albums.Any(a => a.tracks.Contains(s.id)) ? 1 : 0, flg_premium = s.premium, year = s.year,
		producerName = db.ProducerName(s.producer), midiAvailable = s.midi, tags = s.tags, transactionDate = since,
		favoriteFlag = u.favorites.ContainsKey(s.id) ? 1 : 0, notified
	};
}

List<object> Songs(Req r, IEnumerable<Song> songs, User u) => songs.Where(s => s != null).Select(s => SongJson(r, s, u)).ToList();

object AlbumJson(Req r, Album a) => new
{
	id = a.id, artist = a.artist, albumName = a.name, year = a.year, datAdded = a.added, coverURI = Img(r, "album_" + a.id), genre = a.genre,
	price = a.price, language = a.language, country = a.country, copyright = a.copyright
};

object Profile(Req r, User u) => new
{
	email = u.email, firstName = u.firstName, lastName = u.lastName, active = u.active, id = u.id, location = u.location ?? "",
	photoURI = u.photo == null ? "" : Img(r, u.photo), preferredLanguage = u.preferredLanguage ?? "", userName = u.email.Split('@')[0],
	testUser = u.testUser, update_version = Older(u.lastVersion, db.settings.newestVersion) ? 1 : 0, flg_fraud = u.fraud,
	newest_version = db.settings.newestVersion, last_newest_version = u.lastNewestVersion ?? db.settings.newestVersion,
	hasAccessToLessons = u.classes.Count > 0 ? 1 : 0, subscriptions = u.subscriptions
};

object Login(Req r, User u)
{
	u.lastVersion = r.Field("version");
	var profile = Profile(r, u);
	u.lastNewestVersion = db.settings.newestVersion;
	return profile;
}

object RequestListJson(Request q, User u) => new
{
	dat_fulfilled = FormatDate(q.fulfilled), songName = q.songName, musicDirector = q.director ?? "", album = q.album ?? "", movieName = q.movie ?? "",
	dat_added = FormatDate(q.added), requestsCounter = q.votes.Count, requested = q.votes.ContainsKey(u.email) ? 1 : 0, fastTrack = q.fastTrack, email = q.producer ?? "null"
};

object RequestSearchJson(Req r, Request q, User u) => new
{
	dat_fulfilled = FormatDate(q.fulfilled), id = q.id.ToString(), songId = q.songId ?? "", requested = q.votes.ContainsKey(u.email) ? 1 : 0, date_requested = FormatDate(q.added),
	album = q.album ?? "", songArtist = q.artist ?? "", albumArtURI = q.songId == null ? "" : Img(r, "song_" + q.songId), musicDirector = q.director ?? "",
	songName = q.songName, numberOfRequests = q.votes.Count, fastTrack = q.fastTrack, email = q.producer ?? "null", movieName = q.movie ?? ""
};

object ProducerJson(Req r, Producer p) => new
{
	id = p.id, email = p.email, honorific = p.honorific, firstName = p.firstName, lastName = p.lastName, phoneNumber = p.phone, city = p.city, state = p.state,
	countryCode = p.country, photoURI = Img(r, "producer_" + p.id), background = p.background, work = p.work, active = true,
	activationDate = p.since, creationDate = p.since, exclusionDate = "", externalLink = p.link ?? ""
};

object ClassJson(Req r, Class c, User u)
{
	float Done(IEnumerable<Lesson> lessons)
	{
		var all = lessons.ToList();
		return u == null || all.Count == 0 ? 0 : 100f * all.Count(l => u.completed.Contains(l.id)) / all.Count;
	}
	float completion = Done(Store.Lessons(c));
	return new
	{
		id = c.id, producer_id = c.producer, title = c.title, description = c.description ?? "", cover_img = Img(r, "class_" + c.id), flg_active = 1,
		isCompleted = completion == 100 ? 1 : 0, num_order = c.order, completion, videoURL = Video(r, c.video), video_type = c.videoType ?? "",
		modules = c.modules.Select((m, mi) => new
		{
			id = m.id, title = m.title, description = m.description, difficulty = m.difficulty, num_order = mi + 1, flg_active = 1,
			pre_required_module_id = mi == 0 ? 0 : c.modules[mi - 1].id, completion = Done(m.topics.SelectMany(t => t.lessons)), videoURL = Video(r, m.video), video_type = m.videoType ?? "",
			topics = m.topics.Select((t, ti) => new
			{
				id = t.id, title = t.title, grade = t.grade, num_order = ti + 1, description = t.description, difficulty = t.difficulty, flg_active = 1,
				pre_required_module_id = ti == 0 ? 0 : m.topics[ti - 1].id, completion = Done(t.lessons), videoURL = Video(r, t.video), video_type = t.videoType ?? "",
				lessons = t.lessons.Select((l, li) => new
				{
					song_id = l.song, id = l.id, title = l.title, description = l.description, instructor = db.ProducerName(c.producer),
					pre_req_lesson_id = li == 0 ? 0 : t.lessons[li - 1].id, num_order = li + 1, is_test = l.test, flg_active = 1, completion = Done(new[] { l })
				})
			})
		})
	};
}

object Weeks(User u, int count)
{
	DateTime Monday(DateTime d) => d.Date.AddDays(-(((int)d.DayOfWeek + 6) % 7));
	List<Session> In(DateTime start) => u.sessions.Where(s => s.at >= start && s.at < start.AddDays(7)).ToList();
	int Total(DateTime start) => In(start).Sum(s => Minutes(s.seconds));
	int Best(DateTime before) => u.sessions.Where(s => s.at < before).Select(s => Monday(s.at)).Distinct().Select(Total).DefaultIfEmpty(0).Max();
	var current = Monday(DateTime.Now);
	var weeks = Enumerable.Range(0, count).Select(k =>
	{
		var start = current.AddDays(-7 * k);
		var sessions = In(start);
		int total = sessions.Sum(s => Minutes(s.seconds));
		return new
		{
			dat_start = start.ToString("yyyy-MM-dd"), dat_end = start.AddDays(6).ToString("yyyy-MM-dd"), badge = total > 0 && total >= Best(start) ? 1 : 0,
			days = Enumerable.Range(0, 7).Select(j => new { sessions = sessions.Where(s => s.at.Date == start.AddDays(6 - j)).Select(s => new { duration = Minutes(s.seconds) }) }),
			topics = sessions.GroupBy(s => db.TopicOf(s.lesson)).Where(g => g.Key != null)
				.Select(g => new { topic_id = g.Key.id, topic_name = g.Key.title, topic_time = g.Sum(s => Minutes(s.seconds)) })
		};
	}).ToList();
	return new { previous_best = Best(current), week = weeks };
}

object Analyse(Req r)
{
	var u = UserById(r.Field("id_student"));
	var song = SongById(r.Field("id_song"));
	var audio = Convert.FromBase64String(r.Field("file") ?? "");
	int start = audio.Length > 44 && Encoding.ASCII.GetString(audio, 0, 4) == "RIFF" ? 44 : 0, bars = Math.Max(1, song.chords.Count);
	var samples = Enumerable.Range(0, (audio.Length - start) / 2).Select(i => BitConverter.ToInt16(audio, start + 2 * i) / 32768.0).ToArray();
	int size = Math.Max(1, samples.Length / bars);
	var chunks = Enumerable.Range(0, bars).Select(b => samples.Skip(b * size).Take(size).DefaultIfEmpty(0).ToArray()).ToArray();
	var level = chunks.Select(c => Math.Sqrt(c.Average(v => v * v))).ToArray();
	var played = chunks.Select(c => c.Count(v => Math.Abs(v) > 0.02) / (double)size).ToArray();
	string Color(double v) => v >= 0.66 ? "green" : v >= 0.33 ? "yellow" : "red";
	double loudest = level.Max() > 0 ? level.Max() : 1;
	u.recordings++;
	return new
	{
		message = $"{played.Count(p => p > 0.5)} of {bars} bars played",
		chartData = Enumerable.Range(0, bars).Select(b => new { pitchValue = level[b] / loudest, tempoValue = played[b], pitchColor = Color(level[b] / loudest), tempoColor = Color(played[b]) }),
		aditionalData = new Dictionary<string, string> { ["song"] = song.name, ["lesson"] = r.Field("id_lesson"), ["duration"] = r.Field("duration"), ["reverb"] = r.Field("reverb") ?? "" }
	};
}

Get("/user/location", r => new { region = db.settings.region });
Get("/minimumRunningVersion_{platform}", r => new[] { new { value = db.settings.minimumVersions.GetValueOrDefault(r["platform"]) ?? db.settings.minimumVersions["default"] } });
Get("/legal/latest", r => new { termsText = db.settings.legalText, version = db.settings.legalVersion });
Get("/user/isTestUser/{email}", r => UserByEmail(r["email"]).testUser != 0 ? "1" : "0");
Get("/user/passwordReset/{email}", r => new { email = UserByEmail(r["email"]).email });
Get("/user/resendAuthorization/{email}", r => new { email = UserByEmail(r["email"]).email, active = UserByEmail(r["email"]).active });
Post("/login/email", r =>
{
	var u = db.ByEmail(r.Field("email"));
	if (u?.password == null || u.password != r.Field("password"))
		throw new Fail(401);
	return Login(r, u);
});
Post("/login/social", r => Login(r, db.users.FirstOrDefault(u => u.socialId != null && u.socialId == r.Field("userID")) ?? throw new Fail(404)));
Get("/user/details/{email}", r => Profile(r, UserByEmail(r["email"])));
Post("/user/register", r =>
{
	string email = r.Field("email")?.Trim(), social = r.Field("socialID");
	bool facebook = r.Field("type") == "facebook";
	if (string.IsNullOrEmpty(email) || !email.Contains('@') || (facebook ? string.IsNullOrEmpty(social) : string.IsNullOrEmpty(r.Field("password"))))
		throw new Fail(400);
	if (db.ByEmail(email) != null || (facebook && db.users.Any(u => u.socialId == social)))
		throw new Fail(409);
	var user = new User
	{
		id = facebook ? social : Guid.NewGuid().ToString(), email = email, password = facebook ? null : r.Field("password"), socialId = facebook ? social : null,
		firstName = r.Field("firstName"), lastName = r.Field("lastName"), location = r.Field("location"), preferredLanguage = r.Field("preferredLanguage"), lastVersion = r.Field("version")
	};
	db.users.Add(user);
	return new { id = user.id };
});
Post("/user/changePassword", r =>
{
	var u = UserByEmail(r.Field("email"));
	if (u.password == null || u.password != r.Field("currentPassword"))
		throw new Fail(401);
	if (string.IsNullOrEmpty(r.Field("newPassword")))
		throw new Fail(400);
	u.password = r.Field("newPassword");
	return new { email = u.email };
});
Post("/user/notifications", r => new { playerID = UserByEmail(r.Field("email")).playerId = r.Field("playerID") });
Post("/user/engagement", r => new { total = UserByEmail(r.Field("email")).engagedSeconds += double.Parse(r.Field("session_time"), CultureInfo.InvariantCulture) });
Post("/version/check", r => new { update = Older(r.Field("version"), db.settings.newestVersion), current_version = db.settings.newestVersion, text = db.settings.updateText });
Get("/settings/freeLimitDate", r => new[] { new { value = db.settings.freeLimitDate } });
Get("/settings/maxStoredSongs", r => new[] { new { value = db.settings.maxStoredSongs } });
Get("/languages", r => db.Public().Select(s => s.language).Distinct().Select((l, i) => new { id = i + 1, language = l }));

Get("/subscriptions", r => db.products);
Post("/subscriptions/subscribe", r =>
{
	var u = UserById(r.Field("id_user"));
	var product = db.products.FirstOrDefault(p => p.id == r.Field("id_subscription") && p.active != "0" && p.type != "points") ?? throw new Fail(404);
	var receipt = r.Field("receipt");
	if (string.IsNullOrEmpty(receipt) || db.users.Any(x => x.subscriptions.Any(s => s.receipt == receipt)))
		throw new Fail(402);
	var sub = new Sub { id_subscription = int.Parse(product.id), store = r.Field("store") ?? "", effective_date = FormatDate(DateTime.Now), expiration_date = FormatDate(DateTime.Now.AddMonths(product.period)),
		reference = product.reference, status = 1, receipt = receipt };
	u.subscriptions.Add(sub);
	return new Reply(sub, Direct: true);
});

Get("/song/{email}/{id}", r => SongJson(r, SongById(r["id"]), UserByEmail(r["email"])));
Get("/chords/{id}", r => string.Join(",", SongById(r["id"]).chords));
Get("/song/download/{email}/{id}/preview", r =>
{
	User u = UserByEmail(r["email"]);
	Song s = SongById(r["id"]);
	if (s.midi == 0)
		throw new Fail(404);
	if (!db.MayOpen(u, s))
		throw new Fail(403);
	var token = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(u.id + "/" + s.id)));
	db.grants[token] = s.id;
	return $"{r.Base}/api/files/songs/{token}";
});
Get("/files/songs/{token}", r =>
{
	var s = SongById(db.grants.GetValueOrDefault(r["token"]));
	return new FileReply(SongFiles.Package(s, db.ProducerName(s.producer)), "application/zip");
});
Get("/files/images/{name}", r => new FileReply(SongFiles.Png, "image/png"));
Get("/files/instruments/{program}", r => new FileReply(SongFiles.Instrument(r["program"]), "application/zip"));
Post("/instruments", r => new[]
{
	r.Body["programs"].AsArray().Select(p => p.ToString()).Select(p => new
	{
		fileName = p + ".zip", fileSize = SongFiles.Instrument(p).Length.ToString(), program = p, url = $"{r.Base}/api/files/instruments/{Uri.EscapeDataString(p)}"
	})
});

Get("/library/{email}", r =>
{
	var u = UserByEmail(r["email"]);
	return Songs(r, db.Library(u).OrderByDescending(p => p.Value).Select(p => db.Song(p.Key)), u);
});
Get("/songs/recent/{email}/{n:int}", r => new { results = Songs(r, Take(db.Public().OrderByDescending(s => s.added), r["n"]), UserByEmail(r["email"])) });
Get("/songs/popular/{email}/{n:int}", r => new { results = Songs(r, Take(db.Public().OrderByDescending(db.Plays).ThenBy(s => s.name), r["n"]), UserByEmail(r["email"])) });
Post("/songs/tags", r =>
{
	var tags = r.Body["search"].AsArray().Select(t => t.ToString()).ToList();
	return Songs(r, db.Public().Where(s => s.tags.Intersect(tags).Any()).OrderBy(s => s.name), UserByEmail(r.Field("email")));
});
Get("/genres", r => db.Public().Select(s => s.genre).Distinct().Select((g, i) => new { id = i + 1, genre = g, cover_img = Img(r, "genre_" + (i + 1)) }));
Get("/genres/songs/{email}/{genre}", r => Songs(r, db.Public().Where(s => Same(s.genre, r["genre"])).OrderByDescending(db.Plays), UserByEmail(r["email"])));
Get("/search/{text}/{email}", r =>
{
	var u = UserByEmail(r["email"]);
	var fields = new Func<Song, string>[] { s => s.name, s => s.movie, s => s.director, s => s.artist };
	var found = fields.Select(f => Songs(r, db.Public().Where(s => Has(r["text"], f(s))), u)).ToList();
	var albums = db.albums.Where(a => Has(r["text"], a.name, a.artist)).Select(a => AlbumJson(r, a)).ToList();
	if (found.All(l => l.Count == 0) && albums.Count == 0)
		return new { };
	return new { songName = found[0], movieName = found[1], musicDirector = found[2], artist = found[3], albums };
});

Get("/history/{email}/{n:int}", r =>
{
	var u = UserByEmail(r["email"]);
	return Songs(r, Take(u.history.OrderByDescending(h => h.at).Select(h => h.song).Distinct().Select(db.Song), r["n"]), u);
});
Post("/history/add", r =>
{
	var u = UserByEmail(r.Field("email"));
	var s = SongById(r.Field("songId"));
	u.history.Add(new Play { song = s.id, at = DateTime.Now });
	return new { plays = db.Plays(s) };
});
Get("/favorites/{email}", r =>
{
	var u = UserByEmail(r["email"]);
	return new { results = Songs(r, u.favorites.OrderByDescending(f => f.Value).Select(f => db.Song(f.Key)), u) };
});
Post("/favorites/add", r =>
{
	var u = UserByEmail(r.Field("email"));
	u.favorites.TryAdd(SongById(r.Field("songId")).id, DateTime.Now);
	return new { favorites = u.favorites.Count };
});
Post("/favorites/remove", r =>
{
	var u = UserByEmail(r.Field("email"));
	u.favorites.Remove(SongById(r.Field("songId")).id);
	return new { favorites = u.favorites.Count };
});

Get("/albums/{n:int?}", r => Take(db.albums.OrderByDescending(a => a.added), r["n"] ?? "0").Select(a => AlbumJson(r, a)));
Get("/albums/user/{email}", r =>
{
	var library = db.Library(UserByEmail(r["email"]));
	return db.albums.Where(a => a.tracks.Any(library.ContainsKey)).Select(a => AlbumJson(r, a));
});
Get("/albums/song/{id}", r => db.albums.Where(a => a.tracks.Contains(SongById(r["id"]).id)).Select(a => AlbumJson(r, a)));
Get("/albums/tracks/{id:int}/{email}", r =>
{
	var u = UserByEmail(r["email"]);
	var album = db.albums.FirstOrDefault(a => a.id == int.Parse(r["id"])) ?? throw new Fail(404);
	return album.tracks.Select((t, i) => new { positionOrder = i + 1, songInfo = db.Song(t) is Song s ? SongJson(r, s, u) : false });
});

Get("/requests/mine/{email}", r =>
{
	var u = UserByEmail(r["email"]);
	return Voted(u).OrderByDescending(q => q.votes[u.email]).Select(q => RequestListJson(q, u));
});
Get("/requests/trending/{email}/{n:int}", r =>
{
	var u = UserByEmail(r["email"]);
	return Take(db.requests.Where(q => q.fulfilled == null).OrderByDescending(q => q.votes.Count).ThenByDescending(q => q.added), r["n"]).Select(q => RequestListJson(q, u));
});
Get("/requests/search/{email}/{text}/{max:int}", r =>
{
	var u = UserByEmail(r["email"]);
	var matches = db.requests.Where(q => Has(r["text"], q.songName, q.movie, q.album, q.director, q.artist)).OrderByDescending(q => q.votes.Count);
	return Take(matches, r["max"]).Select(q => RequestSearchJson(r, q, u));
});
Post("/requests/add", r =>
{
	var u = UserByEmail(r.Field("email"));
	string name = r.Field("songName")?.Trim(), director = r.Field("musicDirector"), album = r.Field("album"), movie = r.Field("movieName");
	if (string.IsNullOrEmpty(name))
		throw new Fail(400);
	var request = db.requests.FirstOrDefault(q => q.fulfilled == null && Same(q.songName, name) && (string.IsNullOrEmpty(director) || Same(q.director, director))
		&& (string.IsNullOrEmpty(album) || Same(q.album, album)) && (string.IsNullOrEmpty(movie) || Same(q.movie, movie)));
	if (request == null)
		db.requests.Add(request = new Request { id = db.requests.Select(q => q.id).DefaultIfEmpty(0).Max() + 1, songName = name, director = director, album = album, movie = movie,
			artist = r.Field("songArtist"), lyricist = r.Field("lyricist"), year = r.Field("year"), added = DateTime.Now });
	request.votes.TryAdd(u.email, DateTime.Now);
	return new { id = request.id, requestsCounter = request.votes.Count };
});
Get("/fulfilled/all/{email}", r =>
{
	var u = UserByEmail(r["email"]);
	return Voted(u).Where(q => q.fulfilled != null && db.Song(q.songId) != null).OrderByDescending(q => q.fulfilled)
		.Select(q => SongJson(r, db.Song(q.songId), u, q.notified.Contains(u.email) ? 1 : 0));
});
Get("/fulfilled/recent/{email}", r =>
{
	var u = UserByEmail(r["email"]);
	return new { results = Songs(r, Voted(u).Where(q => q.fulfilled > DateTime.Now.AddDays(-30)).Select(q => db.Song(q.songId)), u) };
});
Get("/fulfilled/seen/{email}", r =>
{
	var u = UserByEmail(r["email"]);
	var seen = Voted(u).Where(q => q.fulfilled != null && q.notified.Add(u.email)).Count();
	return new { seen };
});

Get("/classes/{email}", r =>
{
	var u = UserByEmail(r["email"]);
	return new { classes = db.Enrolled(u).Select(c => ClassJson(r, c, u)) };
});
Get("/producers/{id:int}", r => ProducerJson(r, db.producers.FirstOrDefault(p => p.id == int.Parse(r["id"])) ?? throw new Fail(404)));
Get("/producers/classes/{id:int}", r => db.classes.Where(c => c.producer == int.Parse(r["id"])).Select(c => ClassJson(r, c, null)));
Post("/lessons/complete", r =>
{
	var u = UserByEmail(r.Field("email"));
	int id = int.Parse(r.Field("id"));
	var c = db.classes.FirstOrDefault(x => Store.Lessons(x).Any(l => l.id == id)) ?? throw new Fail(404);
	if (!u.classes.Contains(c.id))
		throw new Fail(403);
	u.completed.Add(id);
	return new { id, completed = u.completed.Count };
});

Post("/sessions", r =>
{
	var u = UserByEmail(r.Field("email"));
	var session = new Session
	{
		song = SongById(r.Field("song_id")).id, lesson = int.Parse(r.Field("lesson_id") ?? "0"), seconds = r.Body["songAnalytics"]["session_time"].GetValue<int>(),
		at = DateTime.ParseExact(r.Field("date_hour"), DateFormat, CultureInfo.InvariantCulture)
	};
	u.sessions.RemoveAll(s => s.at == session.at && s.song == session.song && s.lesson == session.lesson);
	u.sessions.Add(session);
	return new { sessions = u.sessions.Count };
});
Get("/stats/week/{email}/{n:int}", r => Weeks(UserByEmail(r["email"]), int.Parse(r["n"])));
Get("/stats/csv/{email}", r => new FileReply(Encoding.UTF8.GetBytes("date,song,lesson,minutes\n" + string.Concat(UserByEmail(r["email"]).sessions.OrderBy(s => s.at)
	.Select(s => $"{FormatDate(s.at)},{db.Song(s.song)?.name},{s.lesson},{Minutes(s.seconds)}\n"))), "text/csv"));
Post("/recordings/analyse", Analyse);
Post("/recordings/save", r =>
{
	var u = UserById(r.Field("id_student"));
	SongById(r.Field("id_song"));
	u.recordings++;
	return new { size = Convert.FromBase64String(r.Field("file") ?? "").Length, recordings = u.recordings };
});

Post("/facebookAuth", r =>
{
	var token = r.Field("token");
	if (string.IsNullOrEmpty(token))
		throw new Fail(400);
	db.facebook[token] = new FacebookLogin();
	return new { token };
});
Get("/facebookAuth/{token}", r =>
{
	var login = db.facebook.GetValueOrDefault(r["token"]) ?? throw new Fail(404);
	if (login.id == null)
		return new Reply(new { token = r["token"], flg_authenticated = false }, "pending");
	var user = db.users.FirstOrDefault(u => u.socialId == login.id);
	return new
	{
		id = r["token"], user_id = user?.id ?? "", name = login.name, email = login.id + "@facebook.com", facebook_id = login.id, token = r["token"],
		dat_created = FormatDate(login.created), flg_authenticated = true, flg_registered = user != null
	};
});
app.MapGet("/facebook/login/{token}", (string token, string id, string name) =>
{
	lock (db)
	{
		var login = db.facebook.GetValueOrDefault(token);
		if (login == null)
			return Results.NotFound();
		login.id = id ?? db.settings.facebookId;
		login.name = name ?? db.settings.facebookName;
		return Results.Content($"<html><body>Signed in as {WebUtility.HtmlEncode(login.name)}. You can return to the app.</body></html>", "text/html");
	}
});
app.MapGet("/subscriptions/faq", () =>
{
	lock (db)
		return Results.Content("<html><body><h1>Subscriptions</h1><ul>" + string.Concat(db.products.Where(p => p.type != "points" && p.active != "0")
			.Select(p => $"<li>{WebUtility.HtmlEncode(p.productName)}: {p.period} month(s) of premium songs and lessons</li>")) + "</ul></body></html>", "text/html");
});

await app.StartAsync();
Console.WriteLine("briraTix server listening on " + string.Join(", ", app.Urls));
await app.WaitForShutdownAsync();

namespace briraTix.Server
{
	public class Fail : Exception
	{
		public readonly int Code;

		public Fail(int code)
		{
			Code = code;
		}
	}

	public record Reply(object Data, string Type = "success", bool Direct = false);

	public record FileReply(byte[] Data, string Mime);

	public class Req
	{
		public readonly HttpContext Context;
		public readonly JsonNode Body;
		public readonly string Base;

		public Req(HttpContext context, JsonNode body)
		{
			Context = context;
			Body = body;
			Base = $"{context.Request.Scheme}://{context.Request.Host}";
		}

		public string this[string name] => Context.Request.RouteValues.TryGetValue(name, out var v) ? v?.ToString() : null;

		public string Field(string name) => Body?[name]?.ToString();
	}
}
