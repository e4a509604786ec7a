using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Shared.Utils;

namespace EcoFishSetupInfo
{
    /// <summary>
    /// Class Singleton used to manage the music played in the game (both frontend and ingame)
    /// </summary>
    public class MusicSelector
    {
        /// <summary>
        /// Enum with the type of music currently being played
        /// </summary>
        public enum MusicType
        {
            /// <summary>
            /// Invalid is the starting state, so the first call to either Play method always starts
            /// a song.
            /// </summary>
            FrontendMusic = 0,
            InGameMusic,
            Invalid
        }

        /// <summary>
        /// Percentage chances of changing song in between games. This is mainly to allow the player
        /// to conintue playing in the same song in between games, but leaving a chance for different
        /// songs in between games
        /// </summary>
        public const float ChancesOfChangingSongInBetweenGames = 0.33f;

        /// <summary>
        /// Instance to singleton
        /// </summary>
        private static MusicSelector instance = null;

        /// <summary>
        /// Content reference
        /// </summary>
        private ContentManager content;

        /// <summary>
        /// List of frontend songs in the game
        /// </summary>
        private List<Song> frontendSongs = new List<Song>();

        /// <summary>
        /// List of in game songs in the game
        /// </summary>
        private List<Song> inGameSongs = new List<Song>();

        /// <summary>
        /// Read only collections of frontend songs
        /// </summary>
        public ReadOnlyCollection<Song> FrontendSongs
        {
            get { return new ReadOnlyCollection<Song>(frontendSongs); }
        }

        /// <summary>
        /// Read only collections of in game songs
        /// </summary>
        public ReadOnlyCollection<Song> InGameSongs
        {
            get { return new ReadOnlyCollection<Song>(inGameSongs); }
        }

        /// <summary>
        /// The volume of the music
        /// </summary>
        private float volume = 1.0f;
        /// <summary>
        /// The volume of the music
        /// </summary>
        public float Volume
        {
            get
            {
                return volume;
            }

            set
            {
                volume = MathHelper.Clamp(value, 0.0f, 1.0f);
                MediaPlayer.Volume = volume;
            }
        }

        /// <summary>
        /// Random class
        /// </summary>
        private Random rand = new Random();

        /// <summary>
        /// Current type of music being played
        /// </summary>
        private MusicType musicType;
        /// <summary>
        /// Current type of music being played
        /// </summary>
        public MusicType CurrentMusicType
        {
            get { return musicType; }
        }

        /// <summary>
        /// Song currently being played
        /// </summary>
        private Song currentSong;

        /// <summary>
        /// If the program thinks it's ok to change song, ie: the mediaplayer said it was OK
        /// that this song has finished, or a side effect of some code checking something.
        /// This variable should be set to false to enable to change the song in OnMediaStateChanged
        /// </summary>
        private bool customSongChange;

        /// <summary>
        /// Constructor
        /// </summary>
        private MusicSelector(ContentManager content)
        {
            // The constructor is private. Create is the only way to build an instance, which keeps
            // a single event subscription.
            this.content = content;
            musicType = MusicType.Invalid;
            rand = new Random();

            //Check for song changes
            MediaPlayer.MediaStateChanged += new EventHandler<EventArgs>(OnMediaStateChanged);
        }

        /// <summary>
        /// Loads the resources
        /// </summary>
        public void LoadResources()
        {
            //Load frontend songs
            Song frontendSong = LoadSong("Music/EcoFish02");
            if (frontendSong != null)
            {
                frontendSongs.Add(frontendSong);
            }

            //Load ingame songs
            Song inGameSong = LoadSong("Music/EcoFish01");
            if (inGameSong != null)
            {
                inGameSongs.Add(inGameSong);
            }

            inGameSong = LoadSong("Music/EcoFish03");
            if (inGameSong != null)
            {
                inGameSongs.Add(inGameSong);
            }

            inGameSong = LoadSong("Music/EcoFish04");
            if (inGameSong != null)
            {
                inGameSongs.Add(inGameSong);
            }

            inGameSong = LoadSong("Music/EcoFish05");
            if (inGameSong != null)
            {
                inGameSongs.Add(inGameSong);
            }

            inGameSong = LoadSong("Music/EcoFish06");
            if (inGameSong != null)
            {
                inGameSongs.Add(inGameSong);
            }

            inGameSong = LoadSong("Music/EcoFish07");
            if (inGameSong != null)
            {
                inGameSongs.Add(inGameSong);
            }
        }

        /// <summary>
        /// Unloads the resources
        /// </summary>
        public void UnloadResources()
        {
            // After this the lists and rand are null, so any further Play call or media event on
            // this instance would throw.
            frontendSongs.Clear();
            frontendSongs = null;

            inGameSongs.Clear();
            inGameSongs = null;

            rand = null;

            content = null;
        }

        /// <summary>
        /// Plays frontend music
        /// </summary>
        public void PlayFrontendMusic()
        {
            // A repeat request for the same music type does nothing, so the song that is playing
            // keeps going.
            if (musicType != MusicType.FrontendMusic)
            {
                musicType = MusicType.FrontendMusic;

                PlaySongFromList(frontendSongs);
            }
        }

        /// <summary>
        /// Plays in game music
        /// </summary>
        public void PlayInGameMusic()
        {
            if (musicType != MusicType.InGameMusic)
            {
                musicType = MusicType.InGameMusic;

                PlaySongFromList(inGameSongs);
            }
        }

        /// <summary>
        /// Starts playing the current music again (used to update the music player if the game
        /// didn't have control of it)
        /// </summary>
        public void PlayCurrentMusic()
        {
            // Any type other than InGameMusic, including Invalid, falls back to frontend songs.
            // musicType is not changed.
            if (musicType == MusicType.InGameMusic)
            {
                PlaySongFromList(inGameSongs);
            }
            else
            {
                PlaySongFromList(frontendSongs);
            }
        }

        /// <summary>
        /// plays one song from a list
        /// </summary>
        /// <param name="songs"></param>
        private void PlaySongFromList(List<Song> songs)
        {
            //Can we run music?
            if (!MediaPlayer.GameHasControl)
            {
                // When the player's own music has control, nothing plays and nothing changes,
                // including the customSongChange flag.
                return;
            }

            // customSongChange is true while this method stops and starts playback.
            // OnMediaStateChanged sees it and skips its own replay, so the Stop below doesn't
            // trigger a second, nested song pick.
            customSongChange = true;

            if (songs.Count > 0)
            {
                //Get a song
                try
                {
                    int selectedSong = 0;

                    // This check repeats the outer Count > 0 check, so it is always true here.
                    if (songs.Count > 0)
                    {
                        // If the random pick matches the current song, the next song in the list
                        // is used instead. Example: with 3 songs, a pick of 2 that repeats becomes
                        // (2+1)%3 = 0. With a single song, the modulo gives the same song back.
                        selectedSong = rand.Next(songs.Count);

                        if (currentSong == songs[selectedSong])
                        {
                            selectedSong = (selectedSong + 1) % songs.Count;
                        }
                    }

                    //Play the song
                    MediaPlayer.IsRepeating = false;
                    MediaPlayer.Stop();

                    currentSong = songs[selectedSong];

                    MediaPlayer.Play(currentSong);
                    MediaPlayer.Volume = volume;
                }
                catch (Exception e)
                {
                    Log.WriteLine("Error trying to play music:");
                    Log.WriteLine(e.ToString());
                    // currentSong is cleared on failure, so the next pick doesn't skip a song
                    // based on an unplayed track.
                    currentSong = null;
                }
            }

            customSongChange = false;
        }

        /// <summary>
        /// A failed load is logged and returns null, so callers only add songs that loaded and the
        /// game carries on without them.
        /// </summary>
        private Song LoadSong(string filename)
        {
            Song song = null;
            try
            {
                song = content.Load<Song>(filename);
            }
            catch (Exception exc)
            {
                Log.WriteLine("Error loading frontend music (we just go on with no music):");
                Log.WriteLine(exc.ToString());
                song = null;
            }

            return song;
        }
        #region Singleton methods

        /// <summary>
        /// Creates a singleton of the class
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public static MusicSelector Create(ContentManager content)
        {
            // Later calls return the existing instance and ignore the content argument.
            if (instance == null)
            {
                instance = new MusicSelector(content);
            }

            return instance;
        }

        /// <summary>
        /// Destroys the singleton instance if it exists
        /// </summary>
        public static void Destroy()
        {
            // Destroy releases resources and unsubscribes from MediaStateChanged, so a song that
            // ends afterwards does not reach the unloaded instance.
            if (instance != null)
            {
                MediaPlayer.MediaStateChanged -= instance.OnMediaStateChanged;
                instance.UnloadResources();
            }

            instance = null;
        }

        /// <summary>
        /// Returns the singleton instance
        /// </summary>
        public static MusicSelector Instance
        {
            get { return instance; }
        }

        #endregion

        /// <summary>
        /// Event that will be called when the standard media player song wants
        /// to change because the song ended
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void OnMediaStateChanged(object sender, EventArgs args)
        {
            // A Stopped state here means the song ended on its own (IsRepeating is false). A new
            // song is then picked from the current type's list.
            if (!customSongChange)
            {
                if (MediaPlayer.State == MediaState.Stopped)
                {
                    if (musicType == MusicType.InGameMusic)
                    {
                        PlaySongFromList(inGameSongs);
                    }
                    else
                    {
                        PlaySongFromList(frontendSongs);
                    }
                }
            }
        }
    }
}
