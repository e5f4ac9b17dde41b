using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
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
    readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
    readonly string gamesIcon, zzIcon;
    readonly frmMain form;

    public FrmMainTests()
    {
        gamesIcon = Picture("games.png", 3, Color.Magenta);
        zzIcon = Picture("zz.png", 5, Color.Magenta, Color.Yellow);
        Registry.LocalMachine.DeleteSubKeyTree(Start, false);
        RegistryKey start = Registry.LocalMachine.CreateSubKey(Start);
        start.CreateSubKey("cplmain.cpl,1").SetValue("Icon", Path.Combine(folder, "missing.png"));
        RegistryKey games = start.CreateSubKey("games");
        games.SetValue("Favorite", 0);
        games.SetValue("Icon", gamesIcon);
        games.CreateSubKey("solitaire.lnk");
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
        return List.Items.Cast<ListViewItem>().Select(i => i.SubItems[subItem].Text).ToArray();
    }

    [Fact]
    public void StartListsTheRootSortedWithDescriptionTypeIconAndFavorite()
    {
        int conFactor = Screen.PrimaryScreen.Bounds.Width / 240;
        Assert.Equal(Screen.PrimaryScreen.WorkingArea.Width - 14 * conFactor, List.Columns[0].Width);
        Assert.Equal(new[] { "cplmain.cpl,1", "games", "zz.lnk" }, Rows(0));
        Assert.Equal(new[] { "Lock", "games", "zz.lnk" }, Rows(1));
        Assert.Equal(new[] { Path.Combine(folder, "missing.png"), gamesIcon, zzIcon }, Rows(2));
        Assert.Equal(new[] { "Shortcut", "Folder", "Shortcut" }, Rows(3));
        Assert.Equal(new[] { "isFavoriteNO", "isFavoriteNO", "isFavoriteYES" }, Rows(4));
        Assert.Equal(new[] { 16, 3, 5 }, List.Items.Cast<ListViewItem>().Select(i => ((Bitmap)i.Tag).Width).ToArray());
    }
}
