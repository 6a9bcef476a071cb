/*
 * Shows a paged leaderboard for the game in LobbyList.gameId, fetched as XML from a web service
 * and drawn into a fixed pool of 50 rows. Button handlers change the game or page offset and start
 * one of two coroutines: the default load returns the page around the player plus its offset, and
 * the plain load fetches the page at pageRank. The coroutines only store results and raise
 * updateReady. Update consumes that flag once, then either redraws through UpdateBoard and scrolls
 * to the returned row or shows the Offline object.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Xml;

public class LeaderboardMain : DragVertical
{
    public Button[] gameButtons;

    public GameObject[] Vignettes;
    public GameObject RowPrefab;

    public GameObject RightContainer;

    public Button Crown;
    public Button Center;
    public Button ArrowUp;
    public Button ArrowDown;

    private const int pageSize = 50;
    /// <summary>
    /// Rows are created once in InitRows and reused for every page; slots beyond the received list
    /// are blanked, not destroyed.
    /// </summary>
    private GameObject[] rowList = new GameObject[pageSize];
    /// <summary>
    /// Zero-based offset of the first shown entry; a row's displayed rank is pageRank + index + 1.
    /// </summary>
    private int pageRank = 0;
    private string[] folksList = null;
    /// <summary>
    /// Set by the coroutines when a result or failure is ready, and cleared by Update after one
    /// redraw.
    /// </summary>
    private bool updateReady = false;
    /// <summary>
    /// True for default loads, which makes UpdateBoard return the index of the marked row instead
    /// of 0.
    /// </summary>
    private bool center = true;

    public GameObject Offline;
    private bool offlineFlag = false;

    private void Start()
    {
        RightContainer.SetActive(false);

        InitRows();

        for (int i = 0; i < gameButtons.Length; i++)
        {
            gameButtons[i].Action += LeaderboardMain_Action;
            if (i == LobbyList.gameId)
            {
                gameButtons[i].GetComponent<Animator>().Play("LdbBtnRelease");

                Vignettes[i].GetComponent<Animator>().Play("FadeIn");

                StartCoroutine(LoadLeaderboardDefault());
            }
        }

        Crown.Action += Crown_Action;
        Center.Action += Center_Action;
        ArrowUp.Action += ArrowUp_Action;
        ArrowDown.Action += ArrowDown_Action;

        gameButtons[0].transform.parent.gameObject.SetActive(false);
    }

    private void ArrowDown_Action(object sender, EventArgs e)
    {
        // A page shorter than 50 entries is taken as the end of the list, so paging down stops
        // there; nothing is sent before the first list arrives.
        if (folksList != null && folksList.Length == pageSize)
        {
            pageRank += pageSize;
            StartCoroutine(LoadLeaderboard());
        }
    }

    private void ArrowUp_Action(object sender, EventArgs e)
    {
        // Clamped at 0, so pressing up on the first page just reloads it.
        pageRank -= pageSize;
        if (pageRank < 0)
        {
            pageRank = 0;
        }
        StartCoroutine(LoadLeaderboard());
    }

    private void Center_Action(object sender, EventArgs e)
    {
        StartCoroutine(LoadLeaderboardDefault());
    }

    private void Crown_Action(object sender, EventArgs e)
    {
        pageRank = 0;
        StartCoroutine(LoadLeaderboard());
    }

    new private void Update()
    {
        base.Update();

        if (updateReady)
        {
            updateReady = false;

            if (offlineFlag)
            {
                // An empty list blanks all 50 rows and shrinks the collider to height 0.
                UpdateBoard(new string[0], 0);
                Offline.SetActive(true);
                RightContainer.SetActive(false);
            }
            else
            {
                if (folksList != null)
                {
                    Offline.SetActive(false);
                    RightContainer.SetActive(true);

                    // After a plain page load the returned index is 0, so the view moves to the
                    // first row.
                    int center = UpdateBoard(folksList, pageRank);

                    // Center on PlayerRIO
                    MoveToView(rowList[center].transform.position);
                }
            }
        }
    }

    private void InitRows()
    {
        for (int i = 0; i < pageSize; i++)
        {
            GameObject row = GameObject.Instantiate(RowPrefab) as GameObject;
            row.transform.parent = this.gameObject.transform;

            rowList[i] = row;
        }
    }

    private void LeaderboardMain_Action(object sender, EventArgs e)
    {
        Button b = (Button)sender;

        // Close out the current Vignette before anything else
        if (LobbyList.gameId >= 0)
        {
            Vignettes[LobbyList.gameId].GetComponent<Animator>().Play("FadeOut");
        }

        for (int i = 0; i < gameButtons.Length; i++)
        {
            if (gameButtons[i] == b)
            {
                // Shrink clicked game button
                gameButtons[i].animMouseDown = "LdbSmaller";
                gameButtons[i].animMouseUp = "LdbSmallerBack";

                // Fade-in and enable selected Game Vignette
                Vignettes[i].GetComponent<Animator>().Play("FadeIn");

                LobbyList.gameId = i;

                StartCoroutine(LoadLeaderboardDefault());
            }
            else
            {
                gameButtons[i].animMouseDown = "LdbBtnPush";
                gameButtons[i].animMouseUp = "LdbBtnRelease";
                
                if (gameButtons[i].transform.localScale.x > 0.7) // if pinched
                {
                    gameButtons[i].GetComponent<Animator>().Play("LdbBtnBack");
                }
            }
        }
    }

    /// <summary>
    /// Sums the bytes of guid's UTF-16 form, adds points, squares, and takes the remainder mod
    /// 1223. For guid "A" and 5 points: bytes 65 and 0 give 65, plus 5 is 70, 70² = 4900, and 4900
    /// % 1223 = 8.
    /// </summary>
    public static int Hash(string guid, int points)
    {
        int h = 0;
        byte[] b = Encoding.Unicode.GetBytes(guid);
        for (int i = 0; i < b.Length; i++)
        {
            h = h + b[i];
        }
        h = h + points;
        h = (h * h) % 1223;

        return h;
    }

    public IEnumerator LoadLeaderboardDefault()
    {
        center = true;
        int points = 0;

        // Read score
        if (PlayerRIO.cloudSave.myData[LobbyList.gameId] != null)
        {
            points = PlayerRIO.cloudSave.myData[LobbyList.gameId].Points;
        }
        
        // Along with the player's id and name, the request carries the score and Hash(Id, points),
        // with numbers formatted in the invariant culture so no locale separators appear.
        WWW www = new WWW("http://leaderboard.example/GameService.svc/rest/RioGetLeaderboardDefault?guid=" +
                          WWW.EscapeURL(PlayerRIO.me.Id) +
                          "&name=" + WWW.EscapeURL(PlayerRIO.me.Name) +
                          "&country="+"00" +
                          "&score="+ points.ToString(CultureInfo.InvariantCulture.NumberFormat) +
                          "&gameId=" + LobbyList.gameId.ToString(CultureInfo.InvariantCulture.NumberFormat) +
                          "&countryFilter="+"00"+
                          "&pageSize="+ pageSize.ToString(CultureInfo.InvariantCulture.NumberFormat) +
                          "&hash="+ Hash(PlayerRIO.me.Id, points).ToString(CultureInfo.InvariantCulture.NumberFormat));
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            offlineFlag = true;
            // Unlike a parse failure below, a network error still triggers a redraw, which shows
            // the Offline state.
            updateReady = true;
            Debug.Log(www.error);
        }
        else
        {
            offlineFlag = false;
            // Convert xml to leaderboard
            List<string> leaderboard = new List<string>();
            XmlDocument doc = new XmlDocument();
            // Keeps LoadXml from fetching external DTDs or entities referenced by the response.
            doc.XmlResolver = null;
            doc.LoadXml(www.text);
            // Each child of the response's first node becomes one string entry, taken from its
            // inner text.
            foreach (XmlNode node in doc.FirstChild.ChildNodes)
            {
                leaderboard.Add(node.InnerText);
            }

            try
            {
                // The last entry's second ';'-separated field becomes pageRank, and that entry is
                // then dropped. If it is missing or unparsable, the exception is swallowed,
                // folksList keeps its old value and no redraw is requested.
                pageRank = int.Parse(leaderboard[leaderboard.Count - 1].Split(new char[] { ';' })[1]);
                leaderboard.RemoveAt(leaderboard.Count - 1);
                folksList = leaderboard.ToArray();
                updateReady = true;
            }
            catch (Exception)
            {
                // no score
            }
        }
    }

    public IEnumerator LoadLeaderboard()
    {
        // Clearing the flag makes UpdateBoard return 0, so a manual page is shown from its top.
        center = false;

        WWW www = new WWW("http://leaderboard.example/GameService.svc/rest/RioGetLeaderboard?guid=" +
                          WWW.EscapeURL(PlayerRIO.me.Id) +
                          "&countryFilter="+"00"+ 
                          "&gameId="+ LobbyList.gameId.ToString(CultureInfo.InvariantCulture.NumberFormat) +
                          "&offset="+ pageRank.ToString(CultureInfo.InvariantCulture.NumberFormat) +
                          "&count="+ pageSize.ToString(CultureInfo.InvariantCulture.NumberFormat));
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            offlineFlag = true;
            // The previous folksList stays in place; only the flag switches Update to the Offline
            // view.
            Debug.Log(www.error);
        }
        else
        {
            offlineFlag = false;
            // Convert xml to leaderboard
            List<string> leaderboard = new List<string>();
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(www.text);
            foreach (XmlNode node in doc.FirstChild.ChildNodes)
            {
                leaderboard.Add(node.InnerText);
            }
            folksList = leaderboard.ToArray();
        }

        updateReady = true;
    }

    public int UpdateBoard(string[] folks, int topRank)
    {
        int center = 0;

        BoxCollider2D col = GetComponent<BoxCollider2D>();
        col.size = new Vector2(col.size.x, folks.Length);

        // draw the leaderboard
        for (int i = 0; i < rowList.Length; i++)
        {
            string[] res;
            // Rows past the end of folks get five null fields, so their texts come out empty.
            if (folks.Length > i)
            {
                // Fields are tab-separated; field 0 is read as the marker, field 2 as points and
                // field 4 as the name.
                res = folks[i].Split('\t');
            }
            else
            {
                res = new string[5];
            }

            TextMesh username = rowList[i].transform.GetChild(1).GetComponent<TextMesh>();
            username.text = res[4];
            username.transform.localScale = 0.1f * Vector3.one;
            // Measured at scale 0.1, a name wider than 6 units is shrunk to exactly 6: a width of
            // 9 gives scale 0.6/9 ≈ 0.067, and 9 × 0.067/0.1 = 6.
            if (username.renderer.bounds.size.x > 6)
            {
                float scale = 0.6f / username.renderer.bounds.size.x;
                username.transform.localScale = new Vector3(scale, scale, scale);
            }

            TextMesh points = rowList[i].transform.GetChild(0).GetComponent<TextMesh>();
            if (folks.Length > i)
            {
                points.text = res[2] + "★";
            }
            else
            {
                points.text = string.Empty;
            }
            points.transform.localScale = 0.1f * Vector3.one;
            // The same rule applies to points, with a 2-unit limit.
            if (points.renderer.bounds.size.x > 2)
            {
                float scale = 0.2f / points.renderer.bounds.size.x;
                points.transform.localScale = new Vector3(scale, scale, scale);
            }

            TextMesh rank = rowList[i].transform.GetChild(3).GetComponent<TextMesh>();
            if (folks.Length > i)
            {
                rank.text = (topRank + i + 1)+".";
            }
            else
            {
                rank.text = string.Empty;
            }
            rank.transform.localScale = 0.1f * Vector3.one;
            if (rank.renderer.bounds.size.x > 1)
            {
                float scale = 0.1f / rank.renderer.bounds.size.x;
                rank.transform.localScale = new Vector3(scale, scale, scale);
            }

	        var c = 0;
	        // A missing or non-numeric points field leaves c at 0, which still picks a color.
	        Int32.TryParse(res[2], out c);
            rank.color = PlayerRIO.UserColor[ PlayerRIO.ColorIndex(c) ];

            // Rank medal colors
            username.color = rank.color;
            points.color = rank.color;

            // Reposition
            rowList[i].transform.position = new Vector3(0, -0.2f + (col.size.y / 2) - i) + this.gameObject.transform.position;
            
            // set background color
            if (folks.Length > i)
            {
                // A first field of "1" marks the highlighted row. It gets a solid orange
                // background, and on default loads its index is returned for centering. If several
                // rows are marked, the last one wins.
                if (res[0] == "1")
                {
                    rowList[i].transform.GetChild(2).GetComponent<SpriteRenderer>().color = new Color(1f,0.59375f,0f,1);
                    if (this.center)
                    {
                        center = i;
                    }
                }
                else
                {
			        // Other filled rows alternate: even indices are fully transparent and odd ones
			        // are half-transparent yellow.
			        rowList[i].transform.GetChild(2).GetComponent<SpriteRenderer>().color = new Color(1, 0.8f, 0, (i % 2) * 0.5f);
		        }	
	        }
	        else
	        {
                // clear background
	            rowList[i].transform.GetChild(2).GetComponent<SpriteRenderer>().color = Color.clear;
	        }
        }

        // This is 0 when no row is marked or when center is false.
        return center;
    }
}
