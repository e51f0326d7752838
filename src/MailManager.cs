/*
 * Keeps two mailboxes and a shared new-mail flag. Local mail is rebuilt from the MAILBOX save
 * entry plus parser definitions, and post mail comes from the parser's notice list and pushed
 * JSON, with status restored from the POSTBOX entry. Each box has a dictionary keyed by id and a
 * list with removed entries left out, sorted newest first. Read, delete and add operations update
 * the entry, rebuild the list when membership changes, recompute the flag and save the box. The
 * constructor must load the post status map before LoadPostMail, which reads it.
 */
using System.Collections.Generic;
using System.Linq;

public class MailManager {
    private LocalData m_LocalData = LocalData.Instance;
    private JsonParse m_Parser = JsonParse.Instance;
    private Dictionary<LocalMailID, MailData> m_LocalMail = new Dictionary<LocalMailID, MailData>();
    private List<MailData> m_SortedLocalMail = new List<MailData>();
    /// <summary>
    /// Saved status per post id, restored from POSTBOX and updated on read or delete, so a post
    /// created later keeps the state it had.
    /// </summary>
    private Dictionary<string, LocalMailChecker> m_PostMailChecker;
    private Dictionary<string, PostData> m_PostMail = new Dictionary<string, PostData>();
    private List<PostData> m_SortedPostMail = new List<PostData>();
    private bool m_IsNewMail;

    public MailManager() {
        m_PostMailChecker = new Dictionary<string, LocalMailChecker>();
        SimpleJSON.JSONArray postbox = m_LocalData.Load(HashItems.POSTBOX) as SimpleJSON.JSONArray;
        if (postbox != null) {
            for (int n = 0; n < postbox.Count; n++) {
                // Each saved entry is a pair of post id and status number; a repeated id makes Add
                // throw.
                this.m_PostMailChecker.Add(postbox[n][0].Value, (LocalMailChecker)postbox[n][1].AsInt);
            }
        }
    

        SimpleJSON.JSONArray mailbox = this.m_LocalData.Load(HashItems.MAILBOX) as SimpleJSON.JSONArray;
        // A missing or non-array mailbox skips the loop and leaves local mail empty.
        for (int i = 0; mailbox != null && i < mailbox.Count; i++) {
            this.LoadLocalMail(mailbox[i] as SimpleJSON.JSONArray);
        }
        this.SortLocalMail();
    
        // The post list is still empty here, so the flag reflects local mail only until
        // LoadPostMail recomputes it.
        this.FindNewLocalMail();
        this.LoadPostMail();
    }

    private void LoadPostMail() {
        List<MailStruct> dataList = this.m_Parser.GetNoticeMail();
        foreach (MailStruct data in dataList) {
            LocalMailChecker checker = LocalMailChecker.NEW;
            if (this.m_PostMailChecker.ContainsKey(data.ID)) {
                checker = this.m_PostMailChecker[data.ID];
            }
            PostData post = new PostData(data, checker);
            // Unlike PushPostMail, there is no duplicate check, so two notices with the same id
            // make Add throw.
            this.m_PostMail.Add(post.ID, post);
        }
        this.SortPostMail();
        this.FindNewPostMail();
    }

    public void PushPostMail(SimpleJSON.JSONArray post) {
        for (int i = 0; i < post.Count; i++) {
            // Ids already held are skipped, so pushing the same post twice neither throws nor
            // replaces the stored entry.
            if (this.m_PostMail.ContainsKey(post[i]["post_id"].Value)) continue;
            LocalMailChecker checker = LocalMailChecker.NEW;
            if (this.m_PostMailChecker.ContainsKey(post[i]["post_id"].Value)) {
                checker = this.m_PostMailChecker[post[i]["post_id"].Value];
            }
            PostData postData = new PostData(post[i], checker);
            this.m_PostMail.Add(postData.ID, postData);
        }
        this.SortPostMail();
        this.FindNewPostMail();
    }

    private void LoadLocalMail(SimpleJSON.JSONArray msg) {
        // Enum.Parse throws on a name that is not a LocalMailID; a repeated id keeps the first
        // entry.
        LocalMailID id = (LocalMailID)System.Enum.Parse(typeof(LocalMailID), msg[0].Value);
        if (this.m_LocalMail.ContainsKey(id)) return;
        string time = msg[1].Value;
        int count = msg[2].AsInt;
        LocalMailStruct mailInfo = this.m_Parser.GetLocalMail(id);
        MailData mail = new MailData(mailInfo, time, count);
        this.m_LocalMail.Add(id, mail);
    }

    public void NewLocalMail(LocalMailID id) {
        if (this.m_LocalMail.ContainsKey(id)) return;

        LocalMailStruct mailInfo = this.m_Parser.GetLocalMail(id);
        // Built without a saved time or count, unlike entries restored in LoadLocalMail.
        MailData mail = new MailData(mailInfo);
        this.m_LocalMail.Add(id, mail);

        this.SortLocalMail();
        // Set directly instead of through FindNewLocalMail.
        this.m_IsNewMail = true;
        this.ExportAllLocalMail();
    }

    public void DeleteLocalMail(LocalMailID id) {
        if (this.m_LocalMail.ContainsKey(id)) {
            // Remove only marks the entry; it stays in the dictionary, so a later NewLocalMail
            // with the same id returns early.
            this.m_LocalMail[id].Remove();
            this.SortLocalMail();
            this.FindNewLocalMail();
            this.ExportAllLocalMail();
        }
    }  

    public void ReadLocalMail(LocalMailID id) {
        if (this.m_LocalMail.ContainsKey(id)) {
            this.m_LocalMail[id].Read();
            this.FindNewLocalMail();
            this.ExportAllLocalMail();
        }
    }

    public bool IsNew { get { return this.m_IsNewMail; } }

    public List<MailData> GetLocalMailList() {
        // Returns the live list; each sort assigns a new list, so a reference kept by a caller
        // stops tracking later changes.
        return this.m_SortedLocalMail;
    }

    public MailData GetLocalMailContent(LocalMailID id) {
        if (this.m_LocalMail.ContainsKey(id)) {
            return this.m_LocalMail[id];
        } else {
            return null;
        }
    }

    public void DeletePostMail(string id) {
        if (this.m_PostMail.ContainsKey(id)) {
            this.m_PostMail[id].Remove();
            this.m_PostMailChecker[id] = LocalMailChecker.REMOVE;
            this.SortPostMail();
            this.FindNewPostMail();
            this.ExportAllPostMail();
        }
    }  

    public void ReadPostMail(string id) {
        if (this.m_PostMail.ContainsKey(id)) {
            this.m_PostMail[id].Read();
            this.m_PostMailChecker[id] = LocalMailChecker.READ;
            this.FindNewPostMail();
            this.ExportAllPostMail();
        }
    }

    public List<PostData> GetPostMailList() {
        return this.m_SortedPostMail;
    }

    public PostData GetPostMailContent(string id) {
        if (this.m_PostMail.ContainsKey(id)) {
            return this.m_PostMail[id];
        } else {
            return null;
        }
    }

    private void FindNewLocalMail() {
        MailData mail = this.m_SortedLocalMail.Find(m => !m.IsChecked);
        // True when any unchecked mail is in either box; FindNewPostMail performs the same test.
        if (mail != null || this.m_SortedPostMail.Exists(m => !m.IsChecked)) this.m_IsNewMail = true;
        else this.m_IsNewMail = false;
    }
    
    private void SortLocalMail() {
        this.m_SortedLocalMail = this.m_LocalMail.Values.ToList().FindAll(m => !m.IsRemoved);
        // Negating the comparison orders by descending SendDate, so the newest mail is first.
        this.m_SortedLocalMail.Sort((p1, p2) => -p1.SendDate.CompareTo(p2.SendDate));
    }

    private void ExportAllLocalMail() {
        SimpleJSON.JSONArray mailbox = new SimpleJSON.JSONArray();
        // Only the filtered list is written, so removed local mail is absent after the next load
        // and NewLocalMail can add that id again.
        foreach (MailData mail in this.m_SortedLocalMail) {
            mailbox.Add(mail.Export());
        }
        this.m_LocalData.Save(HashItems.MAILBOX, mailbox.ToString());
    }

    private void FindNewPostMail() {
        PostData mail = this.m_SortedPostMail.Find(m => !m.IsChecked);
        if (mail != null || this.m_SortedLocalMail.Exists(m => !m.IsChecked)) this.m_IsNewMail = true;
        else this.m_IsNewMail = false;
    }

    private void SortPostMail() {
        this.m_SortedPostMail = this.m_PostMail.Values.ToList().FindAll(m => !m.IsRemoved);
        // Same newest-first order as the local list.
        this.m_SortedPostMail.Sort((p1, p2) => -p1.SendDate.CompareTo(p2.SendDate));
    }

    private void ExportAllPostMail() {
        SimpleJSON.JSONArray postbox = new SimpleJSON.JSONArray();
        // Iterates the full dictionary, so removed posts are written too, unlike the local export.
        foreach (PostData post in this.m_PostMail.Values) {
            postbox.Add(post.Export());
        }
        this.m_LocalData.Save(HashItems.POSTBOX, postbox.ToString());
    }
}
