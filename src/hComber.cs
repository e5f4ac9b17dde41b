/*
 * Lets the user browse the registry tree under HKEY_LOCAL_MACHINE\Security\Shell\StartInfo\Start
 * in an owner-drawn list, choose PNG icons for its entries and write those icon paths back to the
 * registry. Main runs frmMain, whose constructor sizes the controls by screen width and fills the
 * list through PopulateList. PopulateList opens the current key and builds one row per child key,
 * with sub-items and a bitmap in Tag. Activating a row descends into a folder, climbs back through
 * the Back row, or opens a picture dialog that replaces the row's bitmap and icon path. The Apply
 * menu item stores every non-empty icon path as an Icon value. Navigation state is shared through
 * strKeyCurrent, keyCurrent and strSelectedItem, and drawing relies on the sub-item order fixed by
 * the index fields.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Imaging;
using System.Reflection;
using Microsoft.WindowsMobile.Forms;
using Microsoft.Drawing;
using Microsoft.Win32;
using Microsoft.Controls;

namespace hComber
{
    /// <summary>
    /// Entry point that runs frmMain as the application's message loop.
    /// </summary>
    static class Program
    {
        [MTAThread]
        static void Main()
        {
            Application.Run(new frmMain());
        }
    }
    /// <summary>
    /// Main form; it keeps one writable registry handle open for the folder being shown and
    /// rebuilds the list on every navigation.
    /// </summary>
    public class frmMain : System.Windows.Forms.Form
    {
        #region fields
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Sub-item positions that every row shares. Index 0 is the row's own text, and the rest
        /// follow the order in which PopulateList, addBackBttn and addCustomizeBttn add sub-items:
        /// description, icon path, type, favourite flag. Changing that add order means changing
        /// these indices.
        /// </summary>
        private readonly int itemDescription = 1;
        private readonly int itemIconPath = 2;
        private readonly int itemType = 3;
        private readonly int itemIsFavorite = 4;

        protected override void Dispose(bool disposing)
        {
            // components is only set if the designer assigns it, so it is checked for null before
            // disposing.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.ImageList imageListSmall;
        private System.Windows.Forms.MenuItem itmApply;
        private Microsoft.Controls.ListViewOwnerDrawn listView;
        private System.Drawing.Brush selectedFontBrush;
        private System.Drawing.Brush fontBrush;
        private System.Drawing.Font fontBold;
        private System.Drawing.Font fontRegular;
        /// <summary>
        /// Layout scale: screen width divided by 240 with integer division, so 240 px gives 1 and
        /// 480 px gives 2. Every drawing offset below is multiplied by it.
        /// </summary>
        private int conFactor;
        /// <summary>
        /// Path of the folder now shown, relative to HKEY_LOCAL_MACHINE with a leading backslash.
        /// ItemActivate appends or strips one segment and passes the result to PopulateList.
        /// </summary>
        private string strKeyCurrent = "\\Security\\Shell\\StartInfo\\Start";
        public readonly string appPath;
        /// <summary>
        /// Name of the folder being viewed; addCustomizeBttn shows it as the type line of the
        /// Customize Folder row.
        /// </summary>
        private string strSelectedItem;
        /// <summary>
        /// Directory of the last chosen picture, used as the dialog's starting folder; it is null
        /// until a picture has been picked.
        /// </summary>
        private string currentPath;
        /// <summary>
        /// Writable handle on the shown folder. PopulateList closes the old handle before opening
        /// the next one, and Apply writes through it.
        /// </summary>
        private Microsoft.Win32.RegistryKey keyCurrent;
        /// <summary>
        /// Handle on one child key: GetThumbnail opens it, GetIconPath and GetIsFavorite read it,
        /// and PopulateList closes it after each row.
        /// </summary>
        private Microsoft.Win32.RegistryKey keySub;
        /// <summary>
        /// Scratch reference reused by several methods; each bitmap it is given ends up in a row's
        /// Tag, and it is disposed from there.
        /// </summary>
        private System.Drawing.Bitmap icon;
        private System.Drawing.Bitmap iconNext;
        private System.Drawing.Bitmap iconFavorite;

        private SelectPictureDialog pictureDialog = new SelectPictureDialog();
        /// <summary>
        /// Shared image attributes. Before each DrawImage the colour key is reset to that image's
        /// top-left pixel, so that colour is drawn transparent.
        /// </summary>
        private ImageAttributes attr = new System.Drawing.Imaging.ImageAttributes(); 
        #endregion

        #region Initialization
        public frmMain()
        {
            conFactor = (Screen.PrimaryScreen.Bounds.Width / 240);
            // Folder of the running assembly, taken from its CodeBase URI; back.png, default.png,
            // favorite.png and next.png are loaded from here.
            appPath = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
            InitializeComponent();
            // InitializeComponent sets 36x36, so the scaled size has to be applied after that
            // call; at conFactor 2 it becomes 72x72.
            imageListSmall.ImageSize = new System.Drawing.Size(36 * conFactor, 36 * conFactor);

            System.Windows.Forms.ColumnHeader columnHeaderExtended = new ColumnHeader();
            listView.Width = Screen.PrimaryScreen.WorkingArea.Width;
            // The single column spans the list minus a 14*conFactor margin, e.g. 480 - 28 = 452 at
            // conFactor 2.
            columnHeaderExtended.Width = listView.Width - 14 * conFactor;
            columnHeaderExtended.Text = "ColumnHeader";
            listView.Columns.Add(columnHeaderExtended);
            // Creates the brushes and fonts that the DrawItem handlers use.
            InitResources();
            // The root is loaded without Back or Customize rows because PopulateList compares
            // against this exact string.
            PopulateList(@"\Security\Shell\StartInfo\Start");
            
        }
        void InitResources()
        {
            // White also serves as the background fill of unselected rows in listView_DrawItem.
            selectedFontBrush = new SolidBrush(System.Drawing.Color.White);
            fontBrush = new SolidBrush(System.Drawing.Color.Black);
            fontBold = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            fontRegular = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Rebuilds the list for a key path relative to HKEY_LOCAL_MACHINE. A leading backslash is
        /// allowed because it is trimmed before the key is opened.
        /// </summary>
        void PopulateList(string key)
        {
            // Each row's Tag holds a bitmap created for that row, including the Back and Customize
            // rows, so the bitmaps are disposed before the rows are dropped.
            foreach (ListViewItem item in listView.Items)
                ((System.Drawing.Bitmap)item.Tag).Dispose();
            listView.Items.Clear();
            if (keyCurrent != null)
                keyCurrent.Close();
            // Opened writable so that Apply can set values through this same handle.
            keyCurrent = Registry.LocalMachine.OpenSubKey(key.TrimStart('\\'), true);
            string[] subKeyList = keyCurrent.GetSubKeyNames();
            // Sorted so children appear in alphabetical order regardless of registry enumeration
            // order.
            Array.Sort(subKeyList);

            // Only sub-folders get the Back and Customize rows, and they come first so they sit
            // above the sorted children. After Back returns to this exact string, they disappear
            // again.
            if (key != "\\Security\\Shell\\StartInfo\\Start")
            {
                addBackBttn();
                addCustomizeBttn();
            }
            
            listView.SuspendLayout();
            foreach (string subKeyString in subKeyList)
            {
                
                // The row text is the raw key name; Apply later reopens the child key by this
                // text.
                ListViewItem itemTemp = new ListViewItem(subKeyString);

                ListViewItem.ListViewSubItem description = new ListViewItem.ListViewSubItem();
                description.Text = GetDescription(subKeyString);
                itemTemp.SubItems.Add(description);

                // GetThumbnail must run before GetIconPath and GetIsFavorite, since it opens the
                // keySub that those two read.
                itemTemp.Tag = GetThumbnail(subKeyString);
                
                ListViewItem.ListViewSubItem iconPath = new ListViewItem.ListViewSubItem();
                iconPath.Text = GetIconPath(subKeyString);
                itemTemp.SubItems.Add(iconPath);

                ListViewItem.ListViewSubItem type = new ListViewItem.ListViewSubItem();
                type.Text = GetItemType(subKeyString);
                itemTemp.SubItems.Add(type);

                ListViewItem.ListViewSubItem isFavorite = new ListViewItem.ListViewSubItem();
                isFavorite.Text = GetIsFavorite(subKeyString);
                itemTemp.SubItems.Add(isFavorite);
                // The handle is released for each row, and the next GetThumbnail reopens keySub
                // for the next child.
                keySub.Close();

                listView.Items.Add(itemTemp);

            }
            listView.ResumeLayout();
        }
        
        /// <summary>
        /// Maps a child key name to a display label. Known control-panel entries of the form
        /// file.cpl,index get a fixed label, e.g. "cplmain.cpl,13" shows as "Today". Any other
        /// name, such as a folder name, is returned unchanged.
        /// </summary>
        string GetDescription(string s)
        {
            string outputString;
            switch (s)
            {
                case "cplmain.cpl,1":
                    outputString = "Lock";
                    break;
                case "cplmain.cpl,13":
                    outputString = "Today";
                    break;
                case "cplmain.cpl,16":
                    outputString = "Clock & Alarms";
                    break;
                case "cplmain.cpl,23":
                    outputString = "Bluetooth";
                    break;
                case "cplmain.cpl,3":
                    outputString = "Power";
                    break;
                case "cplmain.cpl,9":
                    outputString = "Sounds & Notifications";
                    break;
                case "cplmain.cpl,12":
                    outputString = "Buttons";
                    break;
                case "cplmain.cpl,2":
                    outputString = "Owner Information";
                    break;
                case "cplmain.cpl,20":
                    outputString = "Phone";
                    break;
                case "cplmain.cpl,8":
                    outputString = "Input";
                    break;
                case "VoiceCommand_PPC.cpl,0":
                    outputString = "Voice Command";
                    break;
                case "autoupdatecpl.cpl,0":
                    outputString = "Auto Update";
                    break;
                case "cplmain.cpl,0":
                    outputString = "Contrast";
                    break;
                case "cplmain.cpl,10":
                    outputString = "Remove Programs";
                    break;
                case "cplmain.cpl,18":
                    outputString = "Regional Settings";
                    break;
                case "cplmain.cpl,22":
                    outputString = "Certificates";
                    break;
                case "cplmain.cpl,24":
                    outputString = "Dr. Watson";
                    break;
                case "cplmain.cpl,25":
                    outputString = "External GPS";
                    break;
                case "cplmain.cpl,26":
                    outputString = "Comm Manager";
                    break;
                case "cplmain.cpl,27":
                    outputString = "Encryption";
                    break;
                case "cplmain.cpl,28":
                    outputString = "PC Connectivity";
                    break;
                case "cplmain.cpl,29":
                    outputString = "Customer Feedback";
                    break;
                case "cplmain.cpl,30":
                    outputString = "Task Manager";
                    break;
                case "cplmain.cpl,4":
                    outputString = "Memory";
                    break;
                case "cplmain.cpl,5":
                    outputString = "About";
                    break;
                case "cplmain.cpl,6":
                    outputString = "Backlight";
                    break;
                case "cplmain.cpl,7":
                    outputString = "Screen";
                    break;
                case "historyui.cpl,0":
                    outputString = "Managed Programs";
                    break;
                case "cplmain.cpl,14":
                    outputString = "Device Enroll";
                    break;
                case "cplmain.cpl,15":
                    outputString = "Beam";
                    break;
                case "cplmain.cpl,17":
                    outputString = "Network Cards";
                    break;
                case "cplmain.cpl,19":
                    outputString = "Connections";
                    break;
            
                default:
                    outputString = s;
                    break;
            }
            return outputString;
        }
        /// <summary>
        /// Adds the Back row. ItemActivate matches its type text "..." to climb one level, and its
        /// empty icon path makes Apply skip it; its bitmap is a fresh load of back.png.
        /// </summary>
        void addBackBttn()
        {
            ListViewItem bttnBack = new ListViewItem("Back");

            ListViewItem.ListViewSubItem itemBack = new ListViewItem.ListViewSubItem();
            itemBack.Text = "Back";
            bttnBack.SubItems.Add(itemBack);

            icon = new System.Drawing.Bitmap(Path.Combine(appPath, "back.png"));
            bttnBack.Tag = icon;

            ListViewItem.ListViewSubItem itemPath = new ListViewItem.ListViewSubItem();
            itemPath.Text = "";
            bttnBack.SubItems.Add(itemPath);
            
            ListViewItem.ListViewSubItem itemType = new ListViewItem.ListViewSubItem();
            itemType.Text = "...";
            bttnBack.SubItems.Add(itemType);

            ListViewItem.ListViewSubItem itemIsFav = new ListViewItem.ListViewSubItem();
            itemIsFav.Text = "isFavoriteNO";
            bttnBack.SubItems.Add(itemIsFav);

            this.listView.Items.Add(bttnBack);
        }

        /// <summary>
        /// Adds a row that stands for the shown folder itself. It reads keyCurrent's Icon value, so
        /// the key must already be open.
        /// </summary>
        void addCustomizeBttn()
        {
            ListViewItem bttnCustomize = new ListViewItem("Customize Folder");

            ListViewItem.ListViewSubItem itemCustomize = new ListViewItem.ListViewSubItem();
            itemCustomize.Text = "Customize Folder";
            bttnCustomize.SubItems.Add(itemCustomize);

            // The stored icon is shown only when the value is set and its file exists. Otherwise
            // default.png is shown and the path sub-item stays empty, so Apply writes nothing for
            // this row until a picture is chosen.
            if (((string)keyCurrent.GetValue("Icon") != null) && File.Exists((string)keyCurrent.GetValue("Icon")))
                icon = new System.Drawing.Bitmap((string)keyCurrent.GetValue("Icon"));
            else
                icon = new System.Drawing.Bitmap(Path.Combine(appPath, "default.png")); 
            
            bttnCustomize.Tag = icon;

            ListViewItem.ListViewSubItem itemIcon = new ListViewItem.ListViewSubItem();

            if (((string)keyCurrent.GetValue("Icon") != null) && File.Exists((string)keyCurrent.GetValue("Icon")))
                itemIcon.Text = (string)keyCurrent.GetValue("Icon");
            else
                itemIcon.Text = "";

            bttnCustomize.SubItems.Add(itemIcon);

            ListViewItem.ListViewSubItem itemType = new ListViewItem.ListViewSubItem();
            // The type line shows the folder's name rather than "Folder", so ItemActivate
            // recognises this row by its text instead.
            itemType.Text = strSelectedItem;
            bttnCustomize.SubItems.Add(itemType);

            ListViewItem.ListViewSubItem itemIsFav = new ListViewItem.ListViewSubItem();
            itemIsFav.Text = "isFavoriteNO";
            bttnCustomize.SubItems.Add(itemIsFav);

            this.listView.Items.Add(bttnCustomize);
        }
        /// <summary>
        /// Returns keySub's Icon value as stored, or an empty string when it is unset; unlike
        /// GetThumbnail, it does not check that the file exists.
        /// </summary>
        string GetIconPath(string path)
        {
            string outputString;
            if ((string)keySub.GetValue("Icon") != null)
            {
                outputString = (string)keySub.GetValue("Icon");
            }
            else
            {
                outputString = "";
            }
            return outputString;
        }
        /// <summary>
        /// Opens the child key into keySub and leaves it open for the caller. It then loads the
        /// file named by the Icon value as the row bitmap, falling back to default.png when the
        /// value is unset or the file is missing. Each call creates a new bitmap.
        /// </summary>
        System.Drawing.Bitmap GetThumbnail(string path)
        {
            keySub = keyCurrent.OpenSubKey(path,true);
            if (((string)keySub.GetValue("Icon") != null) && File.Exists((string)keySub.GetValue("Icon")))
            {    
                icon = new System.Drawing.Bitmap((string)keySub.GetValue("Icon"));
            }
            else
            {                 
                icon = new System.Drawing.Bitmap(Path.Combine(appPath, "default.png"));
            }
            return icon;
        }

        /// <summary>
        /// Classifies by name alone: "cplmain.cpl,1" or "Mail.lnk" is a Shortcut, and any other
        /// name, e.g. "Games", is a Folder that ItemActivate can open.
        /// </summary>
        string GetItemType(string path)
        {
            if (path.EndsWith(".lnk") || path.Contains(".cpl,"))
                return "Shortcut";
            else
                return "Folder";
        }

        /// <summary>
        /// Reads keySub's Favorite value through its string form. A value of 1 gives
        /// "isFavoriteYES"; any other number, or no value, gives "isFavoriteNO". A value whose text
        /// is not an unsigned 32-bit number makes UInt32.Parse throw.
        /// </summary>
        string GetIsFavorite(string path)
        {
            object getIsFavorite = keySub.GetValue("Favorite");
            if (getIsFavorite != null)
            {
                if (UInt32.Parse(getIsFavorite.ToString()) == 1)
                    return "isFavoriteYES";
                else
                    return "isFavoriteNO";
            }
            else
                return "isFavoriteNO";
        }

        /// <summary>
        /// Loads a file into an IImage through the platform imaging factory and returns the image
        /// the factory wrote out.
        /// </summary>
        private Microsoft.Drawing.IImage GetImage(string fileName)
        {
            Microsoft.Drawing.IImagingFactory factory = Microsoft.Drawing.ImagingFactory.GetImaging();
            IImage image = null;

            factory.CreateImageFromFile(fileName, out image);
            return image;
        } 

        /// <summary>
        /// Draws a row's contents over the background that listView_DrawItem has already painted:
        /// bold description above the type line, the row bitmap at the left, and a favourite star
        /// or folder arrow where they apply.
        /// </summary>
        void DrawItemCustom(Microsoft.Controls.DrawListViewItemEventArgs e)
        {
            SizeF sizeDescription = e.Graphics.MeasureString(e.Item.SubItems[itemDescription].Text, fontBold);
            SizeF sizeType = e.Graphics.MeasureString(e.Item.SubItems[itemType].Text, fontRegular);

            // The description starts 2*conFactor below the row top, and the type line follows it
            // by the description's height plus 2 px. At conFactor 2 with a 14 px description, the
            // type line starts at 4 + 14 + 2 = 20.
            int starY = 2 * conFactor;
            // Text starts 38*conFactor from the row's left edge, past the 28*conFactor icon drawn
            // at x = 4*conFactor.
            int locX = e.Bounds.Left + 38 * conFactor;

            Rectangle textDescriptionRect = new Rectangle(locX, e.Bounds.Top + starY, (int)sizeDescription.Width, (int)sizeDescription.Height);
            starY = starY + (int)sizeDescription.Height + 2;
            
            Rectangle textTypeRect = new Rectangle(locX, e.Bounds.Top + starY, (int)sizeType.Width, (int)sizeType.Height);
            
            // White text goes on the blue selection gradient, black text on the white unselected
            // fill.
            if (!e.Item.Selected)
            {
                e.Graphics.DrawString(e.Item.SubItems[itemDescription].Text, fontBold, fontBrush, textDescriptionRect);
                e.Graphics.DrawString(e.Item.SubItems[itemType].Text, fontRegular, fontBrush, textTypeRect);
            }
            else
            {
                e.Graphics.DrawString(e.Item.SubItems[itemDescription].Text, fontBold, selectedFontBrush, textDescriptionRect);
                e.Graphics.DrawString(e.Item.SubItems[itemType].Text, fontRegular, selectedFontBrush, textTypeRect);
            }


            icon = (System.Drawing.Bitmap)e.Item.Tag;
            // The top-left pixel's colour becomes transparent, so an icon's background drops out
            // as long as that corner holds the background colour.
            attr.SetColorKey(icon.GetPixel(0, 0), icon.GetPixel(0, 0));
            // The whole bitmap is scaled into a 28*conFactor square placed 2 px below the row top.
            e.Graphics.DrawImage(icon,
                  new Rectangle(4*conFactor, e.Bounds.Top+2, 28 * conFactor, 28*conFactor), 
                  0, 0, icon.Width, icon.Height,
                  System.Drawing.GraphicsUnit.Pixel, attr);

            // The star sits on the type line, since starY now points there, 80*conFactor from the
            // left. It is loaded from disk and disposed on each draw of a favourite row.
            if (e.Item.SubItems[itemIsFavorite].Text == "isFavoriteYES")
            {
                iconFavorite = new System.Drawing.Bitmap(Path.Combine(appPath, "favorite.png"));
                attr.SetColorKey(iconFavorite.GetPixel(0, 0), iconFavorite.GetPixel(0, 0));
                e.Graphics.DrawImage(iconFavorite,
                      new Rectangle(80*conFactor, e.Bounds.Top + starY, 12*conFactor, 12*conFactor), 
                      0, 0, iconFavorite.Width, iconFavorite.Height,
                      System.Drawing.GraphicsUnit.Pixel, attr);
                iconFavorite.Dispose();
                
               }
         
            // Folder rows get a 28*conFactor arrow starting 38*conFactor before the right edge,
            // e.g. x = 480 - 76 = 404 for a row ending at 480 with conFactor 2.
            if (e.Item.SubItems[itemType].Text == "Folder")
            {
                iconNext = new System.Drawing.Bitmap(Path.Combine(appPath, "next.png"));
                attr.SetColorKey(iconNext.GetPixel(0, 0), iconNext.GetPixel(0, 0));

                e.Graphics.DrawImage(iconNext,
                      new Rectangle(e.Bounds.Right - 38*conFactor, e.Bounds.Top + 2*conFactor, 28*conFactor, 28*conFactor),
                      0, 0, iconNext.Width, iconNext.Height,
                      System.Drawing.GraphicsUnit.Pixel, attr);
                iconNext.Dispose();
            
            }
        }
        #endregion

        #region Button Events
        /// <summary>
        /// Fills the form's client area with a black-to-blue vertical gradient.
        /// </summary>
        private void frmMain_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            Microsoft.Drawing.GraphicsExtension.FillGradientRectangle(e.Graphics,this.ClientRectangle,
                System.Drawing.Color.Black,System.Drawing.Color.Blue,FillDirection.TopToBottom);
        }
        #endregion

        #region ListView Events
        /// <summary>
        /// Paints each row's background, then hands the contents to DrawItemCustom. The selected
        /// row gets a light-to-dark blue rounded gradient with 8x8 corners; other rows get plain
        /// white.
        /// </summary>
        private void listView_DrawItem(object sender, Microsoft.Controls.DrawListViewItemEventArgs e)
        {
            if (e.Item.Selected)
            {
                Rectangle rect = new Rectangle(1, e.Bounds.Top, e.Bounds.Width - 1, e.Bounds.Height);
                GraphicsExtension.DrawGradientRoundedRectangle(e.Graphics, rect,
            System.Drawing.Color.FromArgb(132, 178, 222), System.Drawing.Color.FromArgb(0, 101, 189),
                System.Drawing.Color.FromArgb(0, 101, 189),
            new System.Drawing.Size(8, 8));
            }
            else
            {
                e.Graphics.FillRectangle(selectedFontBrush, e.Bounds);

            }
            DrawItemCustom(e);
        }

        /// <summary>
        /// Dispatches on the focused row: type "Folder" descends, type "Shortcut" or the Customize
        /// Folder row picks a new icon, and type "..." climbs back one level.
        /// </summary>
        private void listView_ItemActivate(object sender, System.EventArgs e)
        {
            if (listView.FocusedItem.SubItems[itemType].Text == "Folder")
            {
                // The folder's name is kept for the Customize row of the next listing.
                strSelectedItem = listView.FocusedItem.Text;
                // The path grows by the description sub-item, which equals the key name for names
                // GetDescription does not map. For example, "...\Start" plus "Games" gives
                // "...\Start\Games".
                strKeyCurrent = strKeyCurrent + "\\" +  listView.FocusedItem.SubItems[itemDescription].Text;
                PopulateList(strKeyCurrent);
            }
            else if (listView.FocusedItem.SubItems[itemType].Text == "Shortcut" || listView.FocusedItem.Text == "Customize Folder")
            {
                pictureDialog.Filter = "PNG Files(*.png)|*.png";
                pictureDialog.InitialDirectory = currentPath;

                if (pictureDialog.ShowDialog() == DialogResult.OK)
                {
                    // The new bitmap replaces the row's old Tag bitmap, which is disposed. The
                    // chosen path goes into the icon-path sub-item that Apply writes, and the
                    // registry is untouched until Apply runs.
                    icon = new System.Drawing.Bitmap(pictureDialog.FileName);
                    ((System.Drawing.Bitmap)listView.FocusedItem.Tag).Dispose();
                    listView.FocusedItem.Tag = icon;
                    listView.FocusedItem.SubItems[itemIconPath].Text = pictureDialog.FileName;
                    listView.Invalidate();
                    // Remembered so that the next dialog opens in the same folder.
                    currentPath = Path.GetDirectoryName(pictureDialog.FileName);
                }
            }
            else if (listView.FocusedItem.SubItems[itemType].Text == "...")
            {
                // The last segment of the registry path is split off. For example,
                // "\Security\Shell\StartInfo\Start\Games" gives "\Security\Shell\StartInfo\Start".
                strKeyCurrent = strKeyCurrent.Substring(0, strKeyCurrent.LastIndexOf('\\'));
                // The new last segment becomes the folder name for the Customize row, e.g.
                // "...\Start\Games" gives "Games". At the root no Customize row is added, so the
                // name is not shown there.
                strSelectedItem = strKeyCurrent.Substring(strKeyCurrent.LastIndexOf('\\') + 1);
                PopulateList(strKeyCurrent);

            }

        }

        private void itmSave_Click(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Writes the icon-path sub-item of each row that has one. The Customize Folder row goes to
        /// keyCurrent's Icon value; any other row goes to the Icon value of the child key named by
        /// its text, which is opened, written as a string and closed. Rows with an empty path, such
        /// as Back, are skipped, and paths that were read from the registry are written back
        /// unchanged.
        /// </summary>
        private void itmApply_Click(object sender, EventArgs e)
        {
            for (int i = 0; i <= listView.Items.Count - 1; i++)
            {
                if (listView.Items[i].Text == "Customize Folder" && listView.Items[i].SubItems[itemIconPath].Text != "")
                {
                    keyCurrent.SetValue("Icon", listView.Items[i].SubItems[itemIconPath].Text);
                }
                else if (listView.Items[i].SubItems[itemIconPath].Text != "")
                {
                    keySub = keyCurrent.OpenSubKey(listView.Items[i].Text, true);
                    keySub.SetValue("Icon", listView.Items[i].SubItems[itemIconPath].Text, RegistryValueKind.String);
                    keySub.Close();
                }
            }
            
        }

        #endregion
            
        #region Component Designer generated code
        //Required method for Designer support - do not modify
		//the contents of this method with the code editor.
		private void InitializeComponent() {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.itmApply = new System.Windows.Forms.MenuItem();
            this.imageListSmall = new System.Windows.Forms.ImageList();
            this.listView = new Microsoft.Controls.ListViewOwnerDrawn();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.itmApply);
            // 
            // itmApply
            // 
            this.itmApply.Text = "Apply";
            this.itmApply.Click += new System.EventHandler(this.itmApply_Click);
            // 
            // imageListSmall
            // 
            this.imageListSmall.ImageSize = new System.Drawing.Size(36, 36);
            // 
            // listView
            // 
            this.listView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView.FullRowSelect = true;
            this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView.Location = new System.Drawing.Point(0, 0);
            this.listView.Name = "listView";
            this.listView.OwnerDraw = true;
            this.listView.Scrollable = false;
            this.listView.Size = new System.Drawing.Size(240, 268);
            this.listView.SmallImageList = this.imageListSmall;
            this.listView.TabIndex = 0;
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.DrawItem += new Microsoft.Controls.DrawListViewItemEventHandler(this.listView_DrawItem);
            this.listView.ItemActivate += new System.EventHandler(this.listView_ItemActivate);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.listView);
            this.Menu = this.mainMenu1;
            this.Name = "frmMain";
            this.Text = "hComber";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.frmMain_Paint);
            this.ResumeLayout(false);
		}
		#endregion

    }
}
