/*
 * Checks the media browser against a phone media folder that each test rebuilds from generated
 * JPEG bytes. It covers counts, list items, thumbnails loaded only while in view, the preview,
 * edit-mode export and delete, and SD-card listings. Fill empties the whole phone folder first, so
 * no test sees another's files or exports. The card tests go through OpenFromControl, which fills
 * the drone's card folder, connects on the Control scene and opens the browser from there, so the
 * browser hears the device's card state.
 */
using System.IO;
using System.Linq;
using Phone;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MediaTests
{
    /// <summary>
    /// Root of the phone's storage; it also holds the DCIM gallery that export writes to.
    /// </summary>
    static readonly string Phone = Path.Combine(TestHost.Root, "phone");
    /// <summary>
    /// Folder the browser lists, with a preview subfolder for video thumbnails.
    /// </summary>
    static readonly string Media = Path.Combine(Phone, "DroneCam", "DroneCamRecord");

    // A JPEG header of that size, as the engine stand-in reads one; before/after wrap it in a file.
    static byte[] Jpeg(int w, int h, string before = "", string after = "")
    {
        // Width and height each go into the table as a high then a low byte, so only values up to
        // 65535 survive.
        byte[] sof = { 0xFF, 0xD8, 0xFF, 0xC0, 0, 17, 8, (byte)(h >> 8), (byte)h, (byte)(w >> 8), (byte)w, 3, 1, 0x22, 0, 2, 0x11, 1, 3, 0x11, 1, 0xFF, 0xD9 };
        // The before and after text frames the image bytes, as the card-video test does to put a
        // JPEG inside an AVI-like file.
        return System.Text.Encoding.ASCII.GetBytes(before).Concat(sof).Concat(System.Text.Encoding.ASCII.GetBytes(after)).ToArray();
    }

    // The media folder holding these files, nothing else.
    static void Fill(params string[] names)
    {
        // Deletes the whole phone tree, including DCIM, so earlier exports and deletions do not
        // leak into the next test.
        if (Directory.Exists(Phone)) Directory.Delete(Phone, true);
        Directory.CreateDirectory(Path.Combine(Media, "preview"));
        // Every named file gets the same 1280×720 image bytes, whatever its extension.
        foreach (string name in names) File.WriteAllBytes(Path.Combine(Media, name), Jpeg(1280, 720));
    }

    static string Text(string name) { return TestHost.Find(name).GetComponent<Text>().text; }
    static Content List() { return new Content(TestHost.Find("Content").transform); }

    /// <summary>
    /// Reads the list's Content transform: item names in child order, and the texture shown by a
    /// named item.
    /// </summary>
    class Content
    {
        readonly Transform t;
        public Content(Transform t) { this.t = t; }
        public string[] Names { get { return t.Cast<Transform>().Select(c => c.gameObject.name).ToArray(); } }
        /// <summary>
        /// Null while the item's picture is not loaded.
        /// </summary>
        public Texture Texture(string name) { return t.Find(name).GetComponent<RawImage>().texture; }
    }

    [Fact]
    public void CountsMatchTheFolderAndFollowADelete()
    {
        // Extensions match in either case: A.jpg, B.JPG and C.jpg give 3 images, D.avi and E.mp4
        // give 2 videos, and notes.txt is ignored.
        Fill("A.jpg", "B.JPG", "C.jpg", "D.avi", "E.mp4", "notes.txt");
        TestHost.Load("MediaBrowser");
        Assert.Equal("3", Text("ImageNumberText"));
        Assert.Equal("2", Text("VideoNumberText"));
        TestHost.Click("ImageButton");
        TestHost.Click("B.JPG");
        TestHost.Find("ImagePreview(Clone)").GetComponent<ImagePreview>().OnDeleteClick();
        // Answer 1 confirms the delete. The preview must close and both the count and the list
        // must drop to 2.
        Assert.True(PhoneNative.AnswerDialog(1));
        EngineHost.Step(0.1f);
        Assert.False(File.Exists(Path.Combine(Media, "B.JPG")));
        Assert.Null(TestHost.Find("ImagePreview(Clone)"));
        Assert.Equal("2", Text("ImageNumberText"));
        Assert.Equal(2, List().Names.Length);
    }

    [Fact]
    public void PhoneListsShowOneItemPerFileAndLoadPicturesInView()
    {
        Fill(Enumerable.Range(0, 10).Select(i => "P" + i + ".jpg").Concat(new[] { "V1.avi", "V2.mp4" }).ToArray());
        File.WriteAllBytes(Path.Combine(Media, "preview", "V1.avi.jpg"), Jpeg(640, 360));
        TestHost.Load("MediaBrowser");
        var slide = TestHost.Find("ListContainer").GetComponent<RectTransform>();
        // The list panel sits off screen at an x offset of 1280 and slides to 0 when a category
        // opens.
        Assert.Equal(1280, slide.offsetMin.x);

        TestHost.Click("ImageButton");
        EngineHost.Step(0.5f);
        Assert.Equal(0, slide.offsetMin.x);
        var content = List();
        string[] names = content.Names;
        // Compared sorted, so only the set of items is checked, not their order.
        Assert.Equal(Enumerable.Range(0, 10).Select(i => "P" + i + ".jpg").OrderBy(n => n), names.OrderBy(n => n));
        // Three columns of 250-high items: the fourth row is below the view.
        Assert.All(names.Take(9), n => Assert.Equal(720, content.Texture(n).height));
        // Only items in view load a picture; the tenth, on the fourth row, stays empty.
        Assert.Null(content.Texture(names[9]));

        var rect = TestHost.Find("Content").GetComponent<RectTransform>();
        // Moving the content up by 400 and scrolling halfway brings the tenth item into view. The
        // first item's picture is released once it leaves the view.
        rect.anchoredPosition += new Vector2(0, 400);
        TestHost.Find("ListView").GetComponent<ScrollRect>().normalizedPosition = new Vector2(0, 0.5f);
        EngineHost.Step(0.5f);
        Assert.Equal(720, content.Texture(names[9]).height);
        Assert.Null(content.Texture(names[0]));
        // Restores the position so the later list checks start from the top.
        rect.anchoredPosition -= new Vector2(0, 400);

        TestHost.Click("ListBackButton");
        EngineHost.Step(0.2f);
        Assert.Equal(1280, slide.offsetMin.x);
        // Going back slides the panel out and clears its items.
        Assert.Empty(List().Names);

        TestHost.Click("VideoButton");
        EngineHost.Step(0.2f);
        Assert.Equal(new[] { "V1.avi", "V2.mp4" }, List().Names.OrderBy(n => n));
        // V1 shows its 640×360 preview file. V2 has none, and its texture is only 1 high.
        Assert.Equal(360, List().Texture("V1.avi").height);
        Assert.Equal(1, List().Texture("V2.mp4").height);
    }

    [Fact]
    public void PreviewShowsThePhotoScreenHighAndCancelKeepsIt()
    {
        Fill("A.jpg");
        TestHost.Load("MediaBrowser");
        TestHost.Click("ImageButton");
        TestHost.Click("A.jpg");
        GameObject preview = TestHost.Find("ImagePreview(Clone)");
        Assert.Equal("Canvas", preview.transform.parent.gameObject.name);
        Vector2 size = preview.GetComponentInChildren<RawImage>().GetComponent<RectTransform>().sizeDelta;
        // Scaled to the 750-high screen at the photo's 1280:720 ratio: 750 × 1280 / 720 = 1333.3.
        Assert.Equal(1333.3, size.x, 1);
        Assert.Equal(750, size.y);
        preview.GetComponent<ImagePreview>().OnDeleteClick();
        // Answer 0 cancels, so the file and the count of 1 stay.
        Assert.True(PhoneNative.AnswerDialog(0));
        EngineHost.Step(0.1f);
        Assert.True(File.Exists(Path.Combine(Media, "A.jpg")));
        Assert.Equal("1", Text("ImageNumberText"));
    }

    [Fact]
    public void EditModeExportsAndDeletesTheSelectedItems()
    {
        Fill("A.jpg", "B.jpg", "C.jpg");
        TestHost.Load("MediaBrowser");
        TestHost.Click("ImageButton");
        TestHost.Click("EditButton");
        TestHost.Click("A.jpg");
        TestHost.Click("C.jpg");
        // In edit mode a click selects an item instead of opening the preview.
        Assert.Null(TestHost.Find("ImagePreview(Clone)"));
        TestHost.Click("ExportButton");
        string gallery = Path.Combine(Phone, "DCIM", "DroneCam");
        // Only the selected items are copied into the gallery, and the action bar hides, ending
        // edit mode.
        Assert.Equal(new[] { "A.jpg", "C.jpg" }, Directory.GetFiles(gallery).Select(Path.GetFileName).OrderBy(n => n));
        Assert.False(TestHost.Find("ActionGroup").activeSelf);

        TestHost.Click("EditButton");
        TestHost.Click("A.jpg");
        TestHost.Click("B.jpg");
        TestHost.Click("DeleteButton");
        Assert.True(PhoneNative.AnswerDialog(1));
        EngineHost.Step(0.1f);
        // After the confirmed delete only C.jpg is left, both on disk and in the list.
        Assert.Equal(new[] { "C.jpg" }, Directory.GetFiles(Media).Select(Path.GetFileName));
        Assert.Equal(new[] { "C.jpg" }, List().Names);
        Assert.Equal("1", Text("ImageNumberText"));
    }

    [Fact]
    public void LeavingTheListInEditModeEndsEditMode()
    {
        Fill("A.jpg");
        TestHost.Load("MediaBrowser");
        TestHost.Click("ImageButton");
        TestHost.Click("EditButton");
        TestHost.Click("A.jpg");
        TestHost.Click("ListBackButton");
        // Going back with a selection must clear edit mode. Otherwise the next click would select
        // instead of opening the preview.
        Assert.False(TestHost.Find("ListContainer").GetComponent<HDListContainerController>().editedMode);
        Assert.False(TestHost.Find("ActionGroup").activeSelf);
        TestHost.Click("ImageButton");
        TestHost.Click("A.jpg");
        Assert.NotNull(TestHost.Find("ImagePreview(Clone)"));
    }

    /// <summary>
    /// The drone card's folder, refilled for each card test.
    /// </summary>
    static readonly string Card = Path.Combine(TestHost.Root, "card", "DCIMA");

    static void Until(System.Func<bool> done)
    {
        // Up to 100 passes of 0.05 s engine time. Unlike the bool helper in the JieLi tests, it
        // fails the test itself when the condition never holds.
        for (int i = 0; i < 100 && !done(); i++)
        {
            EngineHost.Step(0.05f);
            System.Threading.Thread.Sleep(20);
        }
        Assert.True(done());
    }

    // From the start: the control screen joins the JieLi drone, whose card is in that state, and
    // opens the media browser.
    static void OpenFromControl(string card, params string[] cardFiles)
    {
        // Called with no names, so the phone media folder is left empty.
        Fill();
        if (Directory.Exists(Card)) Directory.Delete(Card, true);
        Directory.CreateDirectory(Card);
        foreach (string name in cardFiles) File.WriteAllBytes(Path.Combine(Card, name), Jpeg(1920, 1080));
        Drone.Command("card " + card);
        TestHost.Load("Control", "YD-1234");
        // Waits until the device exists and reports a card state, so the browser opens after the
        // card state is known.
        Until(() => JLRemoteDevice.GetInstance() != null && JLRemoteDevice.GetInstance().sdCardState != "");
        TestHost.Click("MediaButton");
    }

    [Fact]
    public void CardPhotosAreFetchedUnderTheHudAndDownloadedOnce()
    {
        OpenFromControl("online", "PIC1.JPG", "PIC2.JPG", "VID1.AVI");
        EngineHost.Click(TestHost.Find("TFCardImageButton"));
        // A HUD covers the list while the card's file list is fetched.
        Assert.Equal("Fetching the SD card's files...", TestHost.Find("HUD(Clone)").GetComponentInChildren<Text>().text);
        // Only the two pictures are listed; VID1.AVI belongs to the video list.
        Until(() => List().Names.Length == 2);
        Assert.Null(TestHost.Find("HUD(Clone)"));
        // Card lists hide export, and a fetched picture is copied byte for byte into the phone
        // media folder.
        Assert.False(TestHost.Find("ExportButton").activeSelf);
        Assert.Equal(File.ReadAllBytes(Path.Combine(Card, "PIC1.JPG")), File.ReadAllBytes(Path.Combine(Media, "PIC1.JPG")));
        EngineHost.Step(0.2f);
        Assert.Equal(1080, List().Texture("PIC2.JPG").height);

        TestHost.Click("ListBackButton");
        // PIC1 is changed on the card and PIC3 added. The refetch keeps the earlier PIC1 copy
        // (1920×1080) and downloads only the new PIC3.
        File.WriteAllBytes(Path.Combine(Card, "PIC1.JPG"), Jpeg(640, 480));
        File.WriteAllBytes(Path.Combine(Card, "PIC3.JPG"), Jpeg(640, 480));
        TestHost.Click("TFCardImageButton");
        Until(() => List().Names.Length == 3);
        Assert.Equal(Jpeg(1920, 1080), File.ReadAllBytes(Path.Combine(Media, "PIC1.JPG")));
        Assert.Equal(Jpeg(640, 480), File.ReadAllBytes(Path.Combine(Media, "PIC3.JPG")));
    }

    [Fact]
    public void CardVideosGetTheirFirstFrameAsThumbnail()
    {
        OpenFromControl("online", "PIC1.JPG");
        // VID1 holds a 00dc marker, then a JPEG, then 100000 bytes of padding. VID2 has no frame
        // at all.
        File.WriteAllBytes(Path.Combine(Card, "VID1.AVI"), Jpeg(320, 240, "RIFF....AVI LIST00dc", new string('x', 100000)));
        File.WriteAllBytes(Path.Combine(Card, "VID2.AVI"), System.Text.Encoding.ASCII.GetBytes("RIFF....AVI LIST"));
        TestHost.Click("TFCardVideoButton");
        Until(() => List().Names.Length == 2);
        EngineHost.Step(0.2f);
        // The thumbnail must be exactly the JPEG bytes, with neither the prefix nor the padding.
        // VID2 gets no thumbnail.
        Assert.Equal(Jpeg(320, 240), File.ReadAllBytes(Path.Combine(Media, "preview", "VID1.AVI.jpg")));
        Assert.False(File.Exists(Path.Combine(Media, "preview", "VID2.AVI.jpg")));
        Assert.Equal(240, List().Texture("VID1.AVI").height);
        // Card videos are not downloaded: only the preview subfolder gets files, and GetFiles does
        // not count subfolders.
        Assert.Empty(Directory.GetFiles(Media));
    }

    [Fact]
    public void CardOfflineShowsOnlyTheToast()
    {
        OpenFromControl("offline", "PIC1.JPG");
        Assert.False(TestHost.Find("TFCardImageWrapper").activeSelf);
        // Called directly although its wrapper is hidden. It must only show the toast, and the
        // card coming online afterwards must not start a fetch.
        TestHost.Find("HDMediaBrowser").GetComponent<HDMediaBrowserController>().ShowTFCardImageList();
        Drone.Command("card online");
        Assert.Equal("The SD card is not online", TestHost.Find("Toast(Clone)").GetComponentInChildren<Text>().text);
        Assert.Null(TestHost.Find("HUD(Clone)"));
        EngineHost.Step(0.5f);
        Assert.Empty(List().Names);
    }

    [Fact]
    public void CardWrappersFollowTheCardState()
    {
        OpenFromControl("online");
        Assert.True(TestHost.Find("TFCardVideoWrapper").activeSelf);
        // Hidden and shown again, the browser still hears the card.
        TestHost.Find("HDMediaBrowser").SetActive(false);
        TestHost.Find("HDMediaBrowser").SetActive(true);
        Drone.Command("card offline");
        Until(() => !TestHost.Find("TFCardVideoWrapper").activeSelf && !TestHost.Find("TFCardImageWrapper").activeSelf);
        Drone.Command("card online");
        Until(() => TestHost.Find("TFCardVideoWrapper").activeSelf && TestHost.Find("TFCardImageWrapper").activeSelf);
    }
}
