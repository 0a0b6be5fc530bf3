// Stand-in for the app's backend: its data store, held in memory and seeded at start from seed.json.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace briraTix.Server
{
	public class Settings
	{
		public string newestVersion, updateText, freeLimitDate, region, legalVersion, legalText, facebookId, facebookName;
		public int maxStoredSongs;
		public Dictionary<string, string> minimumVersions = new();
	}

	public class Play { public string song; public DateTime at; }

	public class Session { public string song; public int lesson, seconds; public DateTime at; }

	public class Sub
	{
		public int id_subscription, status;
		public string store, effective_date, expiration_date, reference;
		[JsonIgnore] public string receipt;
	}

	public class User
	{
		public string id, email, password, socialId, firstName, lastName, location, photo, preferredLanguage, lastVersion, lastNewestVersion, playerId;
		public int active = 1, testUser, fraud, recordings;
		public double engagedSeconds;
		public List<int> classes = new();
		public Dictionary<string, DateTime> favorites = new();
		public List<Play> history = new();
		public List<Sub> subscriptions = new();
		public HashSet<int> completed = new();
		public List<Session> sessions = new();
	}

	public class Song
	{
		public string id, name, artist, movie, director, lyricist, language, genre, year, lyrics, version = "3.2.0";
		public DateTime added;
		public int plays, premium, lesson, producer, midi = 1;
		public List<string> tags = new(), chords = new();
	}

	public class Album
	{
		public int id;
		public string name, artist, year, added, genre, language, country;
		public float price;
		public bool copyright;
		public List<string> tracks = new();
	}

	public class Producer { public int id; public string email, honorific, firstName, lastName, phone, city, state, country, background, work, link, since; }

	public class Lesson { public int id, song, test; public string title, description; }

	public class Topic { public int id, difficulty; public string title, grade, description, video, videoType; public List<Lesson> lessons = new(); }

	public class Module { public int id, difficulty; public string title, description, video, videoType; public List<Topic> topics = new(); }

	public class Class { public int id, producer, order; public string title, description, video, videoType; public List<Module> modules = new(); }

	public class Request
	{
		public int id, fastTrack;
		public string songName, director, album, movie, artist, lyricist, year, producer, songId;
		public DateTime added;
		public DateTime? fulfilled;
		public Dictionary<string, DateTime> votes = new();
		public HashSet<string> notified = new();
	}

	public class Product { public string id, productName, apple_id, google_id, mac_id, type, reference, active; public int period; }

	public class FacebookLogin { public string id, name; public DateTime created = DateTime.Now; }

	public class Store
	{
		public Settings settings;
		public List<User> users = new();
		public List<Song> songs = new();
		public List<Album> albums = new();
		public List<Producer> producers = new();
		public List<Class> classes = new();
		public List<Request> requests = new();
		public List<Product> products = new();
		[JsonIgnore] public Dictionary<string, string> grants = new();
		[JsonIgnore] public Dictionary<string, FacebookLogin> facebook = new();

		public static readonly JsonSerializerOptions Json = new() { IncludeFields = true, PropertyNameCaseInsensitive = true };

		public static Store Load(string path)
		{
			var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), Json);
			foreach (var u in store.users)
				u.id ??= u.socialId ?? new Guid(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(u.email))).ToString();
			return store;
		}

		public User ByEmail(string email) => users.FirstOrDefault(u => string.Equals(u.email, email?.Trim(), StringComparison.OrdinalIgnoreCase));

		public Song Song(string id) => songs.FirstOrDefault(s => s.id == id);

		public IEnumerable<Song> Public() => songs.Where(s => s.lesson == 0);

		public static IEnumerable<Lesson> Lessons(Class c) => c.modules.SelectMany(m => m.topics).SelectMany(t => t.lessons);

		public Topic TopicOf(int lesson) => classes.SelectMany(c => c.modules).SelectMany(m => m.topics).FirstOrDefault(t => t.lessons.Any(l => l.id == lesson));

		public IEnumerable<Class> Enrolled(User u) => classes.Where(c => u.classes.Contains(c.id));

		public int Plays(Song s) => s.plays + users.Sum(u => u.history.Count(h => h.song == s.id));

		public string ProducerName(int id) => producers.FirstOrDefault(p => p.id == id) is Producer p ? p.firstName + " " + p.lastName : "";

		/// <summary>Songs the user holds, with the date each came in: favourites, played songs and the lesson songs of the user's classes.</summary>
		public Dictionary<string, DateTime> Library(User u)
		{
			var lib = new Dictionary<string, DateTime>();
			void Add(string id, DateTime at)
			{
				if (Song(id) != null && (!lib.TryGetValue(id, out var old) || at < old))
					lib[id] = at;
			}
			foreach (var f in u.favorites) Add(f.Key, f.Value);
			foreach (var h in u.history) Add(h.song, h.at);
			foreach (var l in Enrolled(u).SelectMany(Lessons)) Add(l.song.ToString(), Song(l.song.ToString())?.added ?? DateTime.Now);
			return lib;
		}

		public bool HasActiveSubscription(User u) =>
			u.subscriptions.Any(s => s.status == 1 && DateTime.TryParse(s.expiration_date, CultureInfo.InvariantCulture, out var end) && end > DateTime.Now);

		/// <summary>A premium song opens in the free period (not for test users), with an active subscription, or as a lesson of the user's classes.</summary>
		public bool MayOpen(User u, Song s) =>
			s.premium == 0
			|| (u.testUser == 0 && DateTime.Parse(settings.freeLimitDate, CultureInfo.InvariantCulture) >= DateTime.Now)
			|| HasActiveSubscription(u)
			|| Enrolled(u).SelectMany(Lessons).Any(l => l.song.ToString() == s.id);
	}
}
