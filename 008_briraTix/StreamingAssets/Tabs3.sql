-- Schema of the local database Tabs3.sqdb; the DBVersion row must equal EnvironmentVariables.DbVersion.
CREATE TABLE DBVersion (version TEXT NOT NULL);
INSERT INTO DBVersion (version) VALUES ('1.0');

CREATE TABLE UserProfile (
	Email TEXT NOT NULL PRIMARY KEY,
	ProfileGuid TEXT,
	FirstName TEXT,
	LastName TEXT,
	Location TEXT,
	PhotoUrl TEXT,
	PreferredLanguage TEXT,
	UserName TEXT,
	NewestVersion TEXT,
	LastNewestVersion TEXT,
	ActiveFlag INTEGER NOT NULL,
	TestUserFlag INTEGER NOT NULL,
	ShouldUpdateVersion INTEGER NOT NULL,
	FraudFlag INTEGER NOT NULL,
	EnrolledInPrivateClasses INTEGER NOT NULL
);

CREATE TABLE UserSubscription (
	UserProfileGuid TEXT,
	IdSubscription INTEGER NOT NULL,
	Store TEXT,
	EffectiveDate DATETIME NOT NULL,
	ExpirationDate DATETIME NOT NULL,
	Reference TEXT,
	Status INTEGER NOT NULL
);

CREATE TABLE SongInfo (
	ServerGUID TEXT NOT NULL PRIMARY KEY,
	TabCreator TEXT NOT NULL,
	SongName TEXT NOT NULL,
	Artist TEXT NOT NULL,
	MovieName TEXT NOT NULL,
	MusicDirector TEXT NOT NULL,
	Year INTEGER NOT NULL,
	AlbumArtUrl TEXT NULL,
	Lyricist TEXT NOT NULL,
	Language TEXT NOT NULL,
	MidiAvailable INTEGER NOT NULL,
	AlbumArtUrlThumb TEXT NULL,
	lessonFlag INTEGER NOT NULL,
	Version TEXT NOT NULL,
	IsPremium INTEGER NOT NULL
);

CREATE TABLE UserSong (
	UserProfileGuid TEXT NOT NULL,
	SongInfoServerGuid TEXT NOT NULL,
	LocalFilePath TEXT,
	FavoriteFlag INTEGER NOT NULL,
	TransactionDate DATETIME NULL,
	LessonCompletedFlag INTEGER NULL,
	PRIMARY KEY (UserProfileGuid, SongInfoServerGuid)
);

CREATE TABLE Producer (
	StageId INTEGER NOT NULL PRIMARY KEY,
	StudioId INTEGER NOT NULL,
	Honorific TEXT,
	FirstName TEXT,
	LastName TEXT,
	Background TEXT,
	ExternalLink TEXT
);

CREATE TABLE LessonClass (
	UserProfileGuid TEXT NOT NULL,
	ServerID INTEGER NOT NULL,
	ProducerId INTEGER NOT NULL,
	OrderSequence INTEGER NOT NULL,
	Title TEXT,
	Description TEXT,
	ClassArtUri TEXT,
	VideoURL TEXT,
	VideoType TEXT,
	IsActive INTEGER NOT NULL,
	IsCompleted INTEGER NOT NULL,
	Completion REAL NOT NULL
);

CREATE TABLE LessonModule (
	UserProfileGuid TEXT NOT NULL,
	ClassServerID INTEGER NOT NULL,
	ID INTEGER NOT NULL,
	Difficulty INTEGER NOT NULL,
	OrderSequence INTEGER NOT NULL,
	PreRequiredModuleID INTEGER NOT NULL,
	Title TEXT,
	Description TEXT,
	VideoURL TEXT,
	VideoType TEXT,
	Enabled INTEGER NOT NULL,
	Completion REAL NOT NULL
);

CREATE TABLE LessonTopic (
	UserProfileGuid TEXT NOT NULL,
	ClassServerID INTEGER NOT NULL,
	ModuleID INTEGER NOT NULL,
	ID INTEGER NOT NULL,
	OrderSequence INTEGER NOT NULL,
	Difficulty INTEGER NOT NULL,
	PreRequiredTopicID INTEGER NOT NULL,
	Title TEXT,
	Grade TEXT,
	Description TEXT,
	VideoURL TEXT,
	VideoType TEXT,
	Enabled INTEGER NOT NULL,
	Completion REAL NOT NULL
);

CREATE TABLE Lesson (
	UserProfileGuid TEXT NOT NULL,
	ClassServerID INTEGER NOT NULL,
	ModuleID INTEGER NOT NULL,
	TopicID INTEGER NOT NULL,
	ServerLessonInfoID INTEGER NOT NULL,
	PrereqLessonInfoID INTEGER NOT NULL,
	OrderSequence INTEGER NOT NULL,
	Title TEXT,
	Description TEXT,
	InstructorName TEXT,
	IsTest INTEGER NOT NULL,
	Enabled INTEGER NOT NULL,
	IsCompletedFlag INTEGER NOT NULL,
	Completion REAL NOT NULL,
	SongServerGUID TEXT NOT NULL
);
