/*
 * Picks room music from game-achievement values. The first entry in songs whose Value equals the
 * string stored under its Key wins, and null means no entry matched.
 */
using UnityEngine;

    public class RoomSongsGameplayAchievement : RoomSongs
    {
        [System.Serializable]
        public class AudioGameplayAchivement
        {
            public string Key;

            public string Value;

            public AudioClip audioClip;
        }

        public AudioGameplayAchivement[] songs;

        public override AudioClip getMusicClip
        {
            get
            {
                foreach (var item in songs)
                {
                    // Reads GameAchievemntsController.data, so achievements must be loaded before
                    // this getter runs.
                    if (item.Value == GameAchievemntsController.data.GetStringValue(item.Key))
                    {
                        return item.audioClip;
                    }
                }

                return null;
            }
        }
    }
