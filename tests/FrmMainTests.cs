/*
 * Exercises the hComber frmMain form against a registry Start tree and PNG files that are rebuilt
 * for each test. The form's private list, picture dialog, Apply menu item and appPath field are
 * reached by reflection. Its activate, draw and paint handlers are invoked directly, so no user
 * input or real dialog is needed. The tests share one machine registry key, which is why parallel
 * runs are switched off. Each test builds the tree, shows the form, and then reads rows back as
 * sub-item text, Tag bitmaps or drawn pixels.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.WindowsMobile.Forms;
using hComber;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Before each test the Start menu is written anew into the registry that MONO_REGISTRY_PATH points at:
// cplmain.cpl,1 (Icon a missing file), games (Favorite 0, Icon a picture) holding puzzles\mines.lnk
// and solitaire.lnk, and zz.lnk (Favorite 1, Icon another picture).
public class FrmMainTests : IDisposable
{
    const string Start = @"Security\Shell\StartInfo\Start";
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
    /// <summary>
    /// Each test instance gets its own directory named by a fresh GUID, so pictures written by one
    /// test never collide with another's.
    /// </summary>
    readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
    readonly string gamesIcon, zzIcon;
    readonly frmMain form;

    /// <summary>
    /// ShowDialog opens no window. It sets FileName to Pick even when Answer is Cancel, so a test
    /// can check that the form ignores the name unless the answer is OK.
    /// </summary>
    class AnsweredDialog : SelectPictureDialog
    {
        public DialogResult Answer;
        public string Pick;
        public override DialogResult ShowDialog()
        {
            FileName = Pick;
            return Answer;
        }
    }

    /// <summary>
    /// The pictures are written first because the registry Icon values hold their paths.
    /// DeleteSubKeyTree with false does not throw when the key is absent. The form is built last so
    /// that it reads the finished tree.
    /// </summary>
    public FrmMainTests()
    {
        gamesIcon = Picture("games.png", 3, Color.Magenta);
        zzIcon = Picture("zz.png", 5, Color.Magenta, Color.Yellow);
        Registry.LocalMachine.DeleteSubKeyTree(Start, false);
        RegistryKey start = Registry.LocalMachine.CreateSubKey(Start);
        // This path is never written, so the row must fall back to another image; the first test
        // expects a 16-pixel-wide Tag there.
        start.CreateSubKey("cplmain.cpl,1").SetValue("Icon", Path.Combine(folder, "missing.png"));
        RegistryKey games = start.CreateSubKey("games");
        games.SetValue("Favorite", 0);
        games.SetValue("Icon", gamesIcon);
        games.CreateSubKey("solitaire.lnk");
        // A backslash in the name creates the intermediate puzzles key as well, and that key
        // appears as a folder row.
        games.CreateSubKey(@"puzzles\mines.lnk");
        RegistryKey zz = start.CreateSubKey("zz.lnk");
        zz.SetValue("Favorite", 1);
        zz.SetValue("Icon", zzIcon);
        form = new frmMain();
        form.Show();
    }

    public void Dispose()
    {
        form.Close();
    }

    // A PNG whose top-left pixel is the corner colour and the rest the colour given.
    string Picture(string name, int size, Color color, Color corner = default(Color))
    {
        string path = Path.Combine(folder, name);
        using (Bitmap bitmap = new Bitmap(size, size))
        {
            using (Graphics g = Graphics.FromImage(bitmap))
                g.Clear(color);
            // Without a corner colour, default(Color) has ARGB 0, so the top-left pixel becomes
            // fully transparent; zz.png gets a yellow pixel there instead.
            bitmap.SetPixel(0, 0, corner);
            bitmap.Save(path, ImageFormat.Png);
        }
        return path;
    }

    ListView List
    {
        get { return (ListView)typeof(frmMain).GetField("listView", Private).GetValue(form); }
    }

    string[] Rows(int subItem)
    {
        // Sub-item indexes as checked by the tests: 0 key name, 1 description, 2 icon path, 3 type
        // or folder name, 4 favourite image key.
        return List.Items.Cast<ListViewItem>().Select(i => i.SubItems[subItem].Text).ToArray();
    }

    ListViewItem Row(string text)
    {
        // First throws InvalidOperationException when no row has this text, which fails the test
        // at that point.
        return List.Items.Cast<ListViewItem>().First(i => i.Text == text);
    }

    void Activate(string text)
    {
        // The activate event carries no item, so the row is made the focused item before
        // OnItemActivate is raised on the list.
        List.FocusedItem = Row(text);
        typeof(ListView).GetMethod("OnItemActivate", Private).Invoke(List, new object[] { EventArgs.Empty });
    }

    AnsweredDialog Answer(DialogResult answer, string pick)
    {
        AnsweredDialog dialog = new AnsweredDialog { Answer = answer, Pick = pick };
        // This swaps the form's private dialog for the scripted one and returns it, so the test
        // can read back the Filter and InitialDirectory the form set.
        typeof(frmMain).GetField("pictureDialog", Private).SetValue(form, dialog);
        return dialog;
    }

    object Icon(string key)
    {
        // GetValue gives null when the key exists but has no Icon value; for example,
        // games\puzzles exists only because mines.lnk was created under it.
        return Registry.LocalMachine.OpenSubKey(Start + @"\" + key).GetValue("Icon");
    }

    [Fact]
    public void StartListsTheRootSortedWithDescriptionTypeIconAndFavorite()
    {
        // Integer scale from a 240-pixel baseline; for a 480-wide screen conFactor is 2, so the
        // column must be the working width minus 28.
        int conFactor = Screen.PrimaryScreen.Bounds.Width / 240;
        Assert.Equal(Screen.PrimaryScreen.WorkingArea.Width - 14 * conFactor, List.Columns[0].Width);
        Assert.Equal(new[] { "cplmain.cpl,1", "games", "zz.lnk" }, Rows(0));
        Assert.Equal(new[] { "Lock", "games", "zz.lnk" }, Rows(1));
        Assert.Equal(new[] { Path.Combine(folder, "missing.png"), gamesIcon, zzIcon }, Rows(2));
        Assert.Equal(new[] { "Shortcut", "Folder", "Shortcut" }, Rows(3));
        Assert.Equal(new[] { "isFavoriteNO", "isFavoriteNO", "isFavoriteYES" }, Rows(4));
        // 16 is the width of the fallback for the missing file, while 3 and 5 are the sizes given
        // to games.png and zz.png.
        Assert.Equal(new[] { 16, 3, 5 }, List.Items.Cast<ListViewItem>().Select(i => ((Bitmap)i.Tag).Width).ToArray());
    }

    [Fact]
    public void OpeningAFolderListsBackCustomizeAndItsChildren()
    {
        Activate("games");
        Assert.Equal(new[] { "Back", "Customize Folder", "puzzles", "solitaire.lnk" }, Rows(0));
        ListViewItem customize = Row("Customize Folder");
        // The Customize Folder row names the open folder in sub-item 3 and shows that folder's own
        // icon path and bitmap.
        Assert.Equal("games", customize.SubItems[3].Text);
        Assert.Equal(gamesIcon, customize.SubItems[2].Text);
        Assert.Equal(3, ((Bitmap)customize.Tag).Width);
    }

    [Fact]
    public void BackListsTheParentThenTheRoot()
    {
        Activate("games");
        Activate("puzzles");
        Assert.Equal(new[] { "Back", "Customize Folder", "mines.lnk" }, Rows(0));
        Activate("Back");
        Assert.Equal(new[] { "Back", "Customize Folder", "puzzles", "solitaire.lnk" }, Rows(0));
        Assert.Equal("games", Row("Customize Folder").SubItems[3].Text);
        Activate("Back");
        Assert.Equal(new[] { "cplmain.cpl,1", "games", "zz.lnk" }, Rows(0));
    }

    [Fact]
    public void PickingAnIconChangesTheRowOnlyOnOk()
    {
        string picked = Picture("picked.png", 7, Color.Red);
        Activate("games");
        AnsweredDialog dialog = Answer(DialogResult.OK, picked);
        Activate("solitaire.lnk");
        // The filter is set by the form before the scripted dialog answers.
        Assert.Equal("PNG Files(*.png)|*.png", dialog.Filter);
        Assert.Equal(7, ((Bitmap)Row("solitaire.lnk").Tag).Width);
        Assert.Equal(picked, Row("solitaire.lnk").SubItems[2].Text);
        // Picking only changes the row; the registry stays untouched until Apply.
        Assert.Null(Icon(@"games\solitaire.lnk"));

        dialog = Answer(DialogResult.OK, zzIcon);
        Activate("Customize Folder");
        // Both zz.png and picked.png lie in folder, so the expected directory holds whichever
        // picture the form uses to derive it.
        Assert.Equal(folder, dialog.InitialDirectory);
        Assert.Equal(zzIcon, Row("Customize Folder").SubItems[2].Text);

        object tag = Row("Customize Folder").Tag;
        Answer(DialogResult.Cancel, picked);
        Activate("Customize Folder");
        // On Cancel the row keeps the very same Tag object and path, even though the dialog still
        // returned a FileName.
        Assert.Same(tag, Row("Customize Folder").Tag);
        Assert.Equal(zzIcon, Row("Customize Folder").SubItems[2].Text);
    }

    [Fact]
    public void ApplyWritesPickedIconsIntoTheirKeysAndTheFolderKey()
    {
        string picked = Picture("picked.png", 7, Color.Red);
        Activate("games");
        Answer(DialogResult.OK, picked);
        Activate("solitaire.lnk");
        MenuItem apply = (MenuItem)typeof(frmMain).GetField("itmApply", Private).GetValue(form);
        apply.PerformClick();
        Assert.Equal(picked, Icon(@"games\solitaire.lnk"));
        // Applying a child's pick leaves the folder key's own Icon and the untouched puzzles key
        // as they were.
        Assert.Equal(gamesIcon, Icon("games"));
        Assert.Null(Icon(@"games\puzzles"));

        // The scripted dialog from the earlier Answer call is still in place and answers OK with
        // picked again.
        Activate("Customize Folder");
        apply.PerformClick();
        Assert.Equal(picked, Icon("games"));
    }

    [Fact]
    public void RowsAreDrawnWithBackgroundIconStarAndArrow()
    {
        // appPath is pointed at folder before favorite.png and next.png are written there; the
        // asserts then look for red for the star and lime for the arrow.
        typeof(frmMain).GetField("appPath").SetValue(form, folder);
        Picture("favorite.png", 12, Color.Red);
        Picture("next.png", 28, Color.Lime);
        int conFactor = Screen.PrimaryScreen.Bounds.Width / 240;
        // Row bounds span the first column and are 36 pixels high per scale step, e.g. 72 when
        // conFactor is 2.
        Rectangle bounds = new Rectangle(0, 0, List.Columns[0].Width, 36 * conFactor);
        // Renders one row into a fresh bitmap of the row's size by invoking ListView.OnDrawItem,
        // setting the row's selection first so the selected look can be compared.
        Func<string, bool, Bitmap> draw = (text, select) =>
        {
            Bitmap bitmap = new Bitmap(bounds.Width, bounds.Height);
            Row(text).Selected = select;
            using (Graphics g = Graphics.FromImage(bitmap))
                typeof(ListView).GetMethod("OnDrawItem", Private).Invoke(List, new object[] {
                    new DrawListViewItemEventArgs(g, Row(text), bounds, 0, 0) });
            return bitmap;
        };
        // Scans every pixel by linear index, with x = i % width and y = i / width; for a width of
        // 10, i = 23 reads (3, 2).
        Func<Bitmap, Color, bool> holds = (bitmap, color) =>
            Enumerable.Range(0, bitmap.Width * bitmap.Height).Any(i => bitmap.GetPixel(i % bitmap.Width, i / bitmap.Width).ToArgb() == color.ToArgb());

        Bitmap shortcut = draw("cplmain.cpl,1", false);
        // The background is sampled 20 pixels per scale step in from the right edge at mid-height,
        // away from the icon at the left.
        Color background = shortcut.GetPixel(bounds.Right - 20 * conFactor, bounds.Height / 2);
        Assert.Equal(Color.White.ToArgb(), background.ToArgb());
        // A shortcut that is not a favourite shows neither the red star nor the lime arrow.
        Assert.False(holds(shortcut, Color.Red) || holds(shortcut, Color.Lime));

        Bitmap selected = draw("cplmain.cpl,1", true);
        background = selected.GetPixel(bounds.Right - 20 * conFactor, bounds.Height / 2);
        Assert.True(background.B > 150 && background.R < 120);

        Bitmap favorite = draw("zz.lnk", true);
        // The favourite row shows the red star and the magenta body of zz.png.
        Assert.True(holds(favorite, Color.Red) && holds(favorite, Color.Magenta));
        Color corner = favorite.GetPixel(4 * conFactor, 2);
        Assert.True(corner.B > corner.R);
        // A folder row carries the lime arrow.
        Assert.True(holds(draw("games", false), Color.Lime));

        // Paints the whole client area through Control.OnPaint; the top-left pixel must be near
        // black and the bottom-left one strongly blue.
        using (Bitmap window = new Bitmap(form.ClientSize.Width, form.ClientSize.Height))
        {
            using (Graphics g = Graphics.FromImage(window))
                typeof(Control).GetMethod("OnPaint", Private).Invoke(form, new object[] { new PaintEventArgs(g, form.ClientRectangle) });
            Assert.True(window.GetPixel(0, 0).GetBrightness() < 0.1);
            Color bottom = window.GetPixel(0, window.Height - 1);
            Assert.True(bottom.B > 200 && bottom.R < 20);
        }
    }
}
