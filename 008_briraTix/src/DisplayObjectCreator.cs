/*
 * Maps each DisplayObjectType to a pooled UI prefab, and decides whether a song or album item is
 * hidden by the language and search filters. GetPrefab reads a template prefab so heights and
 * widths can be measured without spawning. BuildDisplayObject spawns the instance that is actually
 * shown. Both switches branch the same way: on the song size flag, and on the header's genre, axis
 * and size. That keeps measured sizes equal to spawned ones, so a type added or changed in one
 * switch needs the same change in the other. GenerateCreationDataForObject packs the data, its
 * parent group and an optional param into the DisplayObjectData that describes one item.
 */
using System;
using System.Text.RegularExpressions;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Ui;
using System.Linq;

public static class DisplayObjectCreator
{
	public const float SearchGenreHeight = 95f;

	/// <summary>
	/// Measures a type's height from its template prefab through GetPrefab, so layout can be worked
	/// out before any instance exists; it relies on GetPrefab finding a prefab for objectType.
	/// </summary>
	public static float GetElementHeight(DisplayObjectType objectType, IDisplayData displayData)
	{
        return GetPrefab(objectType, displayData).GetHeight();
    }

    /// <summary>
    /// Same as GetElementHeight but for width, using the prefab that GetPrefab picks for this type
    /// and data.
    /// </summary>
    public static float GetElementWidth(DisplayObjectType objectType, IDisplayData displayData)
    {
        return GetPrefab(objectType, displayData).GetWidth();
    }

    /// <summary>
    /// Uses PoolManager.GetPrefab where BuildDisplayObject uses Spawn. Each branch must pick the
    /// same pool type as its twin there, or items are laid out with the size of a different prefab.
    /// Types with no case fall through to the error log below.
    /// </summary>
    public static DisplayObject GetPrefab(DisplayObjectType objectType, IDisplayData displayData)
    {
        switch (objectType)
        {
              case DisplayObjectType.USER_SONG: 
                return PoolManager.instance.GetPrefab(PoolManager.PoolType.USER_SONG_DISPLAY).GetComponent<DisplayObject>();

            case DisplayObjectType.SONG_INFO:
            {
                // displayData must be a SongInfo here. ShouldDisplayLarge true selects
                // SONG_INFO_DISPLAY_LARGE and false selects SONG_INFO_DISPLAY, the same choice
                // BuildDisplayObject makes.
                SongInfo song = displayData as SongInfo;
                PoolManager.PoolType poolType = song.ShouldDisplayLarge ? PoolManager.PoolType.SONG_INFO_DISPLAY_LARGE : PoolManager.PoolType.SONG_INFO_DISPLAY;
                return PoolManager.instance.GetPrefab(poolType).GetComponent<DisplayObject>();
            }

            case DisplayObjectType.VIDEO_DISPLAY:
                return PoolManager.instance.GetPrefab(PoolManager.PoolType.VIDEO).GetComponent<DisplayObject>();

            case DisplayObjectType.SHOW_MORE_OR_LESS_BUTTON:
                return PoolManager.instance.GetPrefab(PoolManager.PoolType.SHOW_MORE_OR_LESS_BUTTON).GetComponent<DisplayObject>();

            case DisplayObjectType.SONG_REQUEST:
                return PoolManager.instance.GetPrefab(PoolManager.PoolType.SONG_REQUEST_DISPLAY).GetComponent<DisplayObject>();

            case DisplayObjectType.BUTTON:
                return PoolManager.instance.GetPrefab(PoolManager.PoolType.DISPLAY_OBJECT_BUTTON).GetComponent<DisplayObject>();
        
            case DisplayObjectType.GENRE:
                return PoolManager.instance.GetPrefab(PoolManager.PoolType.GENRE_DISPLAY_OBJECT_BUTTON).GetComponent<DisplayObject>();
        
            case DisplayObjectType.CLASS_INFO:
                return PoolManager.instance.GetPrefab(PoolManager.PoolType.CLASS_INFO_DISPLAY).GetComponent<DisplayObject>();
        
            case DisplayObjectType.CLASS_PRODUCER_INFO:
                return PoolManager.instance.GetPrefab(PoolManager.PoolType.CLASS_PRODUCER_INFO_DISPLAY).GetComponent<DisplayObject>();

            case DisplayObjectType.PRODUCER_INFO:
                return PoolManager.instance.GetPrefab(PoolManager.PoolType.PRODUCER_INFO).GetComponent<DisplayObject>();

            case DisplayObjectType.TOPIC_INFO:
                return PoolManager.instance.GetPrefab(PoolManager.PoolType.TOPIC_DISPLAY_BUTTON).GetComponent<DisplayObject>();

            case DisplayObjectType.HEADER:
                // Genre groups take their own header before axis or size is read. Otherwise a
                // HORIZONTAL axis with SMALL size gives HORIZONTAL_HEADER_DISPLAY, HORIZONTAL with
                // any other size gives the large one, and any non-horizontal axis gives the
                // vertical header whatever its size.
                HeaderDisplayGroup headerGroup = displayData as HeaderDisplayGroup;

                if (headerGroup.IsGenreGroup)
                {
                    return PoolManager.instance.GetPrefab(PoolManager.PoolType.GENRE_HORIZONTAL_HEADER_DISPLAY).GetComponent<DisplayObject>();
                }

                HeaderDisplayGroup.AxisType axis = (displayData as HeaderDisplayGroup).DisplayAxisType;
                HeaderDisplayGroup.SizeType size = (displayData as HeaderDisplayGroup).DisplaySizeType;

                if (axis == HeaderDisplayGroup.AxisType.HORIZONTAL)
                {
                    if (size == HeaderDisplayGroup.SizeType.SMALL)
                    {
                        return PoolManager.instance.GetPrefab(PoolManager.PoolType.HORIZONTAL_HEADER_DISPLAY).GetComponent<DisplayObject>();
                    }
                    else
                    {
                        return PoolManager.instance.GetPrefab(PoolManager.PoolType.HORIZONTAL_HEADER_DISPLAY_LARGE).GetComponent<DisplayObject>();
                    }
                }
                else
                {
                    return PoolManager.instance.GetPrefab(PoolManager.PoolType.VERTICAL_HEADER_DISPLAY).GetComponent<DisplayObject>();
                }
            case DisplayObjectType.TEXT:
                return PoolManager.instance.GetPrefab(PoolManager.PoolType.DISPLAY_OBJECT_TEXT).GetComponent<DisplayObject>();

            case DisplayObjectType.CUSTOM_OBJECT:
                // A custom object is its own display component. It is activated and returned
                // directly rather than looked up in the pool, so even measuring its size makes it
                // active.
                var customObject = (CustomDisplay) displayData;
                customObject.gameObject.SetActive(true);
                return customObject;

            case DisplayObjectType.ALBUM_INFO: 
                return PoolManager.instance.GetPrefab(PoolManager.PoolType.ALBUM_INFO_DISPLAY).GetComponent<DisplayObject>();

            case DisplayObjectType.TRACK_DISPLAY:
                return PoolManager.instance.GetPrefab(PoolManager.PoolType.ALBUM_TRACK_DISPLAY).GetComponent<DisplayObject>();

             case DisplayObjectType.ALBUM_BUTTON: 
                return PoolManager.instance.GetPrefab(PoolManager.PoolType.ALBUM_BUTTON_DISPLAY).GetComponent<DisplayObject>();

            case DisplayObjectType.ALBUM_HOME:
                 return PoolManager.instance.GetPrefab(PoolManager.PoolType.ALBUM_HOME_DISPLAY).GetComponent<DisplayObject>();

            case DisplayObjectType.CLASS_TITLE:
                return PoolManager.instance.GetPrefab(PoolManager.PoolType.CLASS_TITLE).GetComponent<DisplayObject>();
        }

        // Only reached for a type with no case above; the runtime type of the data is logged to
        // help find the unmapped value, and callers receive null.
        UnityEngine.Debug.LogError("Returned null for " + objectType + " | " + displayData.GetType());
        return null;
    }

    /// <summary>
    /// Takes the display type from the data itself and forwards to the overload below with the same
    /// arguments.
    /// </summary>
    public static DisplayObjectData GenerateCreationDataForObject(
        DisplayGroup parentGroup,
        IDisplayData displayData, 
        object param = null,
        string[] languagesToDisplay = null,
        string searchTerm = "")
    {
        return GenerateCreationDataForObject(
            displayData.GetDisplayType(),
            parentGroup, 
            displayData, 
            param,
			languagesToDisplay,
			searchTerm
        );
    }

    /// <summary>
    /// Builds the item descriptor from the type, data, parent group and param; the later build and
    /// Initialize steps read these back through Data.
    /// </summary>
    public static DisplayObjectData GenerateCreationDataForObject(
        DisplayObjectType objectType,
        DisplayGroup parentGroup, 
        IDisplayData displayData, 
        object param = null,
        string[] languagesToDisplay = null,
        string searchTerm = "")
    {
        return new DisplayObjectData()
        {
            DisplayType = objectType, 
            ObjectData = displayData,
            ParentGroup = parentGroup,
            Param = param
        };
    }

    /// <summary>
    /// Takes a live instance from the pool for the type. Unlike GetPrefab, an unmatched type
    /// returns null here without logging anything.
    /// </summary>
    public static DisplayObject BuildDisplayObject(
        DisplayObjectType objectType,
        string parentID,
        object displayData,
        string[] languagesToDisplay = null,
        string searchTerm = "")
    {
        DisplayObject displayObject = null;
		
        switch (objectType)
		{
			  case DisplayObjectType.USER_SONG:
				displayObject = PoolManager.instance.Spawn(PoolManager.PoolType.USER_SONG_DISPLAY).GetComponent<DisplayObject>();
              break; 

			// Spawns the same song prefab, small or large, that GetPrefab picks for the same data.
			case DisplayObjectType.SONG_INFO:
				PoolManager.PoolType songPoolType = (displayData as SongInfo).ShouldDisplayLarge ? PoolManager.PoolType.SONG_INFO_DISPLAY_LARGE : PoolManager.PoolType.SONG_INFO_DISPLAY;
				displayObject = PoolManager.instance.Spawn(songPoolType).GetComponent<DisplayObject>();
				break;

            case DisplayObjectType.VIDEO_DISPLAY:
                displayObject = PoolManager.instance.Spawn(PoolManager.PoolType.VIDEO).GetComponent<DisplayObject>();
                break;

            case DisplayObjectType.SHOW_MORE_OR_LESS_BUTTON:
                displayObject = PoolManager.instance.Spawn(PoolManager.PoolType.SHOW_MORE_OR_LESS_BUTTON).GetComponent<DisplayObject>();
                break;

            case DisplayObjectType.SONG_REQUEST:
				displayObject = PoolManager.instance.Spawn(PoolManager.PoolType.SONG_REQUEST_DISPLAY).GetComponent<DisplayObject>();
				break;

			case DisplayObjectType.BUTTON:
				displayObject = PoolManager.instance.Spawn(PoolManager.PoolType.DISPLAY_OBJECT_BUTTON).GetComponent<DisplayObject>();
				break;

			case DisplayObjectType.GENRE:
				displayObject = PoolManager.instance.Spawn(PoolManager.PoolType.GENRE_DISPLAY_OBJECT_BUTTON).GetComponent<DisplayObject>();
				break;
				
			case DisplayObjectType.CLASS_INFO:
				displayObject = PoolManager.instance.Spawn(PoolManager.PoolType.CLASS_INFO_DISPLAY).GetComponent<DisplayObject>();
				break;
				
			case DisplayObjectType.CLASS_PRODUCER_INFO:
				displayObject = PoolManager.instance.Spawn(PoolManager.PoolType.CLASS_PRODUCER_INFO_DISPLAY).GetComponent<DisplayObject>();
				break;

			case DisplayObjectType.PRODUCER_INFO:
				displayObject = PoolManager.instance.Spawn(PoolManager.PoolType.PRODUCER_INFO).GetComponent<DisplayObject>();
				break;
				
			case DisplayObjectType.TOPIC_INFO:
				displayObject = PoolManager.instance.Spawn(PoolManager.PoolType.TOPIC_DISPLAY_BUTTON).GetComponent<DisplayObject>();
				break;

            // The axis and, for horizontal headers, the size decide which header is spawned here.
            case DisplayObjectType.HEADER:
                HeaderDisplayGroup headerGroup = displayData as HeaderDisplayGroup;
                // As in GetPrefab, a genre group gets the genre header before axis or size is
                // looked at.
                if (headerGroup.IsGenreGroup)
                {
                    displayObject = PoolManager.instance.Spawn(PoolManager.PoolType.GENRE_HORIZONTAL_HEADER_DISPLAY).GetComponent<DisplayObject>();
                }
                else
                {    
                    HeaderDisplayGroup.AxisType axis = headerGroup.DisplayAxisType;

                    if (axis == HeaderDisplayGroup.AxisType.HORIZONTAL)
                    {
                        // Only SMALL maps to the small horizontal header; every other size value
                        // spawns the large one, matching GetPrefab's test.
                        PoolManager.PoolType headerPoolType = headerGroup.DisplaySizeType == HeaderDisplayGroup.SizeType.SMALL ? PoolManager.PoolType.HORIZONTAL_HEADER_DISPLAY : PoolManager.PoolType.HORIZONTAL_HEADER_DISPLAY_LARGE;
                        displayObject = PoolManager.instance.Spawn(headerPoolType).GetComponent<DisplayObject>();
                    }
                    else
                    {
                        displayObject = PoolManager.instance.Spawn(PoolManager.PoolType.VERTICAL_HEADER_DISPLAY).GetComponent<DisplayObject>();
                    }
                }
                break;

			case DisplayObjectType.TEXT:
                displayObject = PoolManager.instance.Spawn(PoolManager.PoolType.DISPLAY_OBJECT_TEXT).GetComponent<DisplayObject>();
                break;
 
            case DisplayObjectType.CUSTOM_OBJECT:
                // Same as in GetPrefab: the passed object is activated and used as is, so it does
                // not come from the pool.
                var customObject = (CustomDisplay) displayData;
                customObject.gameObject.SetActive(true);
                displayObject = customObject;
                break;

            case DisplayObjectType.ALBUM_INFO: 
                displayObject = PoolManager.instance.Spawn(PoolManager.PoolType.ALBUM_INFO_DISPLAY).GetComponent<DisplayObject>();
                break;

			case DisplayObjectType.TRACK_DISPLAY:
				displayObject = PoolManager.instance.Spawn(PoolManager.PoolType.ALBUM_TRACK_DISPLAY).GetComponent<DisplayObject>();
                break;

            case DisplayObjectType.ALBUM_BUTTON:
                displayObject = PoolManager.instance.Spawn(PoolManager.PoolType.ALBUM_BUTTON_DISPLAY).GetComponent<DisplayObject>();
                break;

            case DisplayObjectType.ALBUM_HOME:
				displayObject = PoolManager.instance.Spawn(PoolManager.PoolType.ALBUM_HOME_DISPLAY).GetComponent<DisplayObject>();
                break;

            case DisplayObjectType.CLASS_TITLE:
				displayObject = PoolManager.instance.Spawn(PoolManager.PoolType.CLASS_TITLE).GetComponent<DisplayObject>();
				break;
        }

        return displayObject;
    }

    /// <summary>
    /// Returns true when an item should be hidden. Songs and user songs are checked for language
    /// first and then for the search term. Album buttons, album info and album home items are
    /// checked for language only. Every other type is never filtered.
    /// </summary>
    public static bool IsFilteredByLanguageOrSearch(DisplayGroup parentGroup, IDisplayData displayData, string[] languagesToDisplay = null, string searchTerm = "")
    {
        DisplayObjectType objectType = displayData.GetDisplayType();

        if (objectType == DisplayObjectType.SONG_INFO || objectType == DisplayObjectType.USER_SONG)
        {
            // A user song is unwrapped to its SongInfo so both song types share the same language
            // and search checks.
            SongInfo songInfo = (objectType == DisplayObjectType.SONG_INFO ? displayData : ((UserSong)displayData).SongInfo) as SongInfo;

            if (!IsSongLanguageEnabled(songInfo.UserSongLanguage, languagesToDisplay))
            {
                return true;
            }
            else if (!string.IsNullOrEmpty(searchTerm))
            {
                // Normalises the term: lower case, trimmed, with runs of spaces collapsed. For
                // example "  Love   Song " becomes "love   song" after trimming and then "love
                // song".
                searchTerm = searchTerm.ToLower().Trim();
                searchTerm = Regex.Replace(searchTerm, " {2,}", " ");

                // Falls back to the music director when Artist is null or empty, so songs without
                // an artist can still be found by that name.
                string artistName = string.IsNullOrEmpty(songInfo.Artist) ? songInfo.MusicDirector : songInfo.Artist;

                // A case-insensitive substring match on the artist or the song name keeps the item
                // visible; for example "love" matches the song name "Lovely Day".
                if (!string.IsNullOrEmpty(artistName) && artistName.ToLower().Contains(searchTerm))
                {
                    return false;
                }

                if (!string.IsNullOrEmpty(songInfo.SongName) && songInfo.SongName.ToLower().Contains(searchTerm))
                {
                    return false;
                }

                // The search term is set and neither the artist nor the song name contains it, so
                // the song is hidden.
                return true; 
            }
        }
        else if (objectType == DisplayObjectType.ALBUM_BUTTON || objectType == DisplayObjectType.ALBUM_INFO || objectType == DisplayObjectType.ALBUM_HOME)
        {
            // Hard cast: each of the three album types must carry an AlbumInfo. The search term
            // plays no part for albums.
            AlbumInfo albumInfo = (AlbumInfo)displayData;

            if (!IsSongLanguageEnabled(albumInfo.Language, languagesToDisplay))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// A null list or one that contains "All" allows every language. Otherwise the language must be
    /// an exact, case-sensitive entry in the list, so an empty array hides every song and album.
    /// </summary>
    private static bool IsSongLanguageEnabled(string songLanguage, string[] languagesToDisplay)
    {
        if (languagesToDisplay == null || languagesToDisplay.Contains("All"))
        {
            return true;
        }

        return languagesToDisplay.Contains(songLanguage);
    }
}
