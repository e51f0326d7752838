/*
 * Builds an in-memory index of characters, episodes and stories from JsonParse at construction,
 * then answers lookups and tracks story status. The constructor first registers every episode
 * except None, grouping it under its character and giving it an empty story list. Only then does
 * it file each story under its episode, so the episode pass must run first. Story objects are
 * shared by reference across the per-episode lists, the by-type dictionary and the illustration
 * list. A status set through Update is therefore seen by every lookup and by the NEW checks.
 */
using UnityEngine;
using System;

public class ScenarioData {

    /// <summary>
    /// One entry per registered episode, in enum order, so a character with several episodes
    /// appears more than once.
    /// </summary>
    private System.Collections.Generic.List<GuestItems> _chars;
    private System.Collections.Generic.Dictionary<GuestItems, System.Collections.Generic.List<EpisodeStruct>> _episodes;
    private System.Collections.Generic.Dictionary<EpisodeTypes, System.Collections.Generic.List<StoryStruct>> _episode_story;
    /// <summary>
    /// Keyed by story type; None and ST_0000 are never added.
    /// </summary>
    private System.Collections.Generic.Dictionary<StoryTypes, StoryStruct> _storys;
    /// <summary>
    /// Stories whose IllustFull is non-empty, in enum order.
    /// </summary>
    private System.Collections.Generic.List<StoryStruct> _illust;

    public ScenarioData()
    {
        this._chars = new System.Collections.Generic.List<GuestItems>();
        this._episodes = new System.Collections.Generic.Dictionary<GuestItems, System.Collections.Generic.List<EpisodeStruct>>();
        this._episode_story = new System.Collections.Generic.Dictionary<EpisodeTypes, System.Collections.Generic.List<StoryStruct>>();
        this._storys = new System.Collections.Generic.Dictionary<StoryTypes, StoryStruct>();
        this._illust = new System.Collections.Generic.List<StoryStruct>();

        this.Clear();

        foreach( EpisodeTypes v in System.Enum.GetValues( typeof(EpisodeTypes) ) )
        {
            if( v == EpisodeTypes.None )
            {
                continue;
            }

            EpisodeStruct e = JsonParse.Instance.GetEpisodes( v );
            this._episode_story[v] = new System.Collections.Generic.List<StoryStruct>();

            this._chars.Add( e.CharID );

            if( this._episodes.ContainsKey( e.CharID ) == false )
            {
                this._episodes[e.CharID] = new System.Collections.Generic.List<EpisodeStruct>();
            }

            this._episodes[e.CharID].Add( e );
        }

        foreach( StoryTypes v in System.Enum.GetValues( typeof(StoryTypes) ) )
        {
            if( v == StoryTypes.None )
            {
                continue;
            }

            // ST_0000 is skipped like None, so it is absent from every collection.
            if( v == StoryTypes.ST_0000 )
            {
                continue;
            }

            StoryStruct st = JsonParse.Instance.GetStories( v );
            // Throws KeyNotFoundException if the story's episode was not registered by the episode
            // loop above.
            this._episode_story[st.Episode].Add( st );
            this._storys.Add( v, st );

            if( st.IllustFull.Length > 0 )
            {
                this._illust.Add( st );
            }
        }
    }

    private void Clear()
    {
        this._chars.Clear();
        this._episodes.Clear();
        this._episode_story.Clear();
        this._storys.Clear();
        this._illust.Clear();
    }

    public void Update( string story, int status )
    {
        // Enum.IsDefined with a string matches an exact member name, so an unknown or differently
        // cased name is ignored. None and ST_0000 pass this check but are not in _storys, so the
        // indexer below throws for them.
        if( System.Enum.IsDefined( typeof(StoryTypes), story ) == false )
        {
            return;
        }

        StoryTypes eKeyword = (StoryTypes)System.Enum.Parse( typeof(StoryTypes), story );

        // A change from raw status 0 to 2 queues a notice; the check reads the old value, so it
        // must come before the assignment.
        if( (int)this._storys[eKeyword].STATUS == 0 && status == 2 )
        {
            ScenarioOpenNoticeManager.GetClass().AddNotice( Extern.GetMsg( "STORY_KEYWORD_0053" ) );
        }

        // Assigning a member through the dictionary indexer is only legal C# when StoryStruct is a
        // class, so the one shared object changes for every collection holding it.
        this._storys[eKeyword].STATUS = (StoryStatus)status;
    }

    /// <summary>
    /// Scans every character's episodes and their stories, returning true at the first NEW story.
    /// Repeated character entries only rescan the same episodes.
    /// </summary>
    public bool CheckNewStoryForTotal()
    {
        System.Collections.Generic.List<GuestItems> eChars = this.GetChars();

        for( int j=0; j<eChars.Count; j++ )
        {
            System.Collections.Generic.List<EpisodeStruct> eEpisodeList = this.GetEpisodes( this.GetChars()[j] );

            for( int i=0; i<eEpisodeList.Count; i++ )
            {
                System.Collections.Generic.List<StoryStruct> eStoryList = this.GetStory( eEpisodeList[i].ID );

                for( int k=0; k<eStoryList.Count; k++ )
                {
                    if( eStoryList[k].STATUS == StoryStatus.NEW )
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// An unknown character gets an empty episode list, so the result is false.
    /// </summary>
    public bool CheckNewStoryForChar( GuestItems item )
    {
        System.Collections.Generic.List<EpisodeStruct> eEpisodeList = this.GetEpisodes( item );

        for( int i=0; i<eEpisodeList.Count; i++ )
        {
            System.Collections.Generic.List<StoryStruct> eStoryList = this.GetStory( eEpisodeList[i].ID );

            for( int k=0; k<eStoryList.Count; k++ )
            {
                if( eStoryList[k].STATUS == StoryStatus.NEW )
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the live internal list, not a copy; callers that change it change this model.
    /// </summary>
    public System.Collections.Generic.List<GuestItems> GetChars()
    {
        return this._chars;
    }

    public System.Collections.Generic.List<EpisodeStruct> GetEpisodes( GuestItems guest )
    {
        if( this._episodes.ContainsKey( guest ) == true )
        {
            return this._episodes[guest];
        }

        // A fresh empty list, so adding to it registers nothing.
        return new System.Collections.Generic.List<EpisodeStruct>();
    }

    public System.Collections.Generic.List<StoryStruct> GetStory( EpisodeTypes episode )
    {
        if( this._episode_story.ContainsKey( episode ) == true )
        {
            return this._episode_story[episode];
        }

        return new System.Collections.Generic.List<StoryStruct>();
    }

    /// <summary>
    /// The live illustration list, not a copy.
    /// </summary>
    public System.Collections.Generic.List<StoryStruct> GetIllust()
    {
        return this._illust;
    }

    public StoryStruct GetIllust( StoryTypes id )
    {
        // List.Find yields null when no illustrated story has this ID, which includes stories
        // without illustrations.
        return this._illust.Find(
                item => item.ID == id
            );
    }

    /// <summary>
    /// Linear scan over all episode lists; returns the first match or null.
    /// </summary>
    public StoryStruct GetStoryStruct( StoryTypes id )
    {
        foreach( System.Collections.Generic.List<StoryStruct> eStructs in this._episode_story.Values )
        {
            foreach( StoryStruct s in eStructs )
            {
                if( s.ID == id )
                {
                    return s;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Two-step reverse lookup: find the episode whose story list holds id, then the character
    /// whose episodes include that episode. Returns GuestItems.None when either step finds nothing.
    /// </summary>
    public GuestItems GetGuestIDForStoryType( StoryTypes id )
    {
        foreach( System.Collections.Generic.KeyValuePair<EpisodeTypes, System.Collections.Generic.List<StoryStruct>> eStoryData in this._episode_story )
        {
            foreach( StoryStruct eStoryStruct in eStoryData.Value )
            {
                if( eStoryStruct.ID == id )
                {
                    foreach( System.Collections.Generic.KeyValuePair<GuestItems, System.Collections.Generic.List<EpisodeStruct>> eEpisodeList in this._episodes )
                    {
                        foreach( EpisodeStruct eEpisodeStruct in eEpisodeList.Value )
                        {
                            if( eStoryData.Key == eEpisodeStruct.ID )
                            {
                                return eEpisodeList.Key;
                            }
                        }
                    }
                }
            }
        }

        return GuestItems.None;
    }
}
