/*
 * Prints the visible rows of a DataGridView as a numbered, ruled table through
 * System.Drawing.Printing, with an optional preview, print dialog and progress window. The static
 * printer struct keeps settings read from the configuration's machine section and lazily builds
 * one shared _do_not_use_directly. That instance's print methods run configurePrinter, then
 * prepare, then the dialogs and PrintDocument.Print. Each PrintPage call draws one page through
 * DrawDataGridView, DrawHeader and DrawGridBody, which share the page cursors, while curr_row and
 * curr_page carry the position from one page to the next. DrawToGraphics draws a grid onto a page
 * event that the caller supplies.
 */
#nullable disable
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace QuanoTro
{
    //klasa odpowiedzialna za obsługę drukarki w programie
    //ustawienia domyślne i wybór drukarki
    public struct printer
    {
        /// <summary>
        /// Shared instance used by print. Initialize creates it only while init is false, and
        /// Dispose disposes it, so the next Initialize builds a new one.
        /// </summary>
        public static _do_not_use_directly _printer;
        /// <summary>
        /// True while _printer holds a live instance. The init setter changes it without creating
        /// or disposing anything.
        /// </summary>
        private static bool _init = false;

        /// <summary>
        /// Cache of the UseDefaultPrinter setting. The getter re-reads the configuration on every
        /// access, so this only holds the last value read or written.
        /// </summary>
        private static bool _drukarka_default = true;//drukarka domyślna w systemie
        /// <summary>
        /// Cache of the PrinterName setting, replaced from the configuration by every read of
        /// drukarka_nazwa.
        /// </summary>
        private static string _drukarka_nazwa = "";//nazwa drukarki w sytemie
        /// <summary>
        /// Passed to Config.machine to pick the configuration section, and used as the translation
        /// section for the error message in print.
        /// </summary>
        public static string Section = "PRINTER";//sekcja w pliku ini
        /// <summary>
        /// Page number each run begins with, copied into curr_page by prepare and BeginPrint. The
        /// page-total estimate is computed only when curr_page is 1.
        /// </summary>
        public static int start_page = 1;
        /// <summary>
        /// Set after every drawn page to curr_page, which by then has already moved on if more
        /// pages follow. After the last page it holds that page's number.
        /// </summary>
        public static int printEndedWithPage = 1;
        /// <summary>
        /// Read by LOAD. When true, rows get background fills, cells get their fore colours, and
        /// the pens take the grid's GridColor instead of black.
        /// </summary>
        public static bool useColors = false;
        public static bool useVerticalLines = true;
        public static bool useHorizontalLines = true;
        /// <summary>
        /// Pen widths in the Graphics' units, read by LOAD and turned into pens by makePens.
        /// </summary>
        public static double horizontalLineWidth = 0.5;
        public static double verticalLineWidth = 0.5;
        /// <summary>
        /// Adds a leading column of row numbers, firstColumn wide, to both the header and the body.
        /// </summary>
        public static bool drawLP = true;
        /// <summary>
        /// When true, a row whose first cell's value is a single newline ends the page after it is
        /// drawn, and page footers then show no total.
        /// </summary>
        public static bool detectPageBreaks = false;

        //czy używana jest drukarka domyślna czy inna
        public static bool drukarka_default
        {
            // Writes the value to the configuration as well as to the cache.
            set
            {
                _drukarka_default = value;
                Config.WriteValue(Config.machine(Section), "UseDefaultPrinter", _drukarka_default);
            }
            get
            {
                // Each read refreshes the cache from the configuration, so a value written there
                // by another path is seen here.
                PROCKI.setBool(Config.ReadValue(Config.machine(Section), "UseDefaultPrinter"), ref _drukarka_default, true);
                return _drukarka_default;
            }
        }
        //pobiera nazwę domyślnej drukarki w sytemie
        public static string GetDefaultPrinterName()
        {
            // A fresh PrintDocument's settings name the system's default printer, so reading the
            // name from one gives that printer.
            PrintDocument pd = new PrintDocument();
            return pd.PrinterSettings.PrinterName;
        }
        //pobiera nazwę drukarki która jest aktualnie używana przy wydruku
        public static string GetCurrentPrinterName()
        {
            // Makes the same choice as prepare: the system default when drukarka_default is set,
            // otherwise the stored name.
            if (drukarka_default)
                return GetDefaultPrinterName();
            else
                return drukarka_nazwa;
        }
        //nazwa aktualnie używanej drukarki
        public static string drukarka_nazwa
        {
            set
            {
                _drukarka_nazwa = value;
                Config.WriteValue(Config.machine(Section), "PrinterName", _drukarka_nazwa);
            }
            get
            {
                // Each read replaces the cache with the stored configuration value.
                _drukarka_nazwa = Config.ReadValue(Config.machine(Section), "PrinterName");
                return _drukarka_nazwa;
            }
        }
        //ustawiamy wydruk
        public static void configurePrinter(PrintDocument printDocument1)
        {
            // Refreshes the line and colour settings, which makePens in prepare uses right after
            // this in both print paths.
            LOAD();

            //jedziemy
            string s = Config.machine(Section);
            string nazwa = "";
            string paper_type = "";
            bool def = false;
            bool landscape = false;
            int margines = 20;
            int c_kopii = 1;
            bool dopasuj = true;
            int DPI = 300;
            bool pion = true;
            bool poziom = true;
            // Each setting is read with the local declared above passed as its fallback.
            nazwa = Config.ReadValue(s, "PrinterName", nazwa);
            paper_type = Config.ReadValue(s, "PageName", paper_type);
            def = Config.ReadBoolValue(s, "UseDefaultPrinter", def);
            landscape = Config.ReadBoolValue(s, "Landscape", landscape);
            // Margins are in hundredths of an inch, so the fallback 20 gives 0.2 inch, and the
            // same value is used for all four sides.
            margines = Config.ReadIntValue(s, "marginesy", margines);
            c_kopii = Config.ReadIntValue(s, "kopie", c_kopii);
            dopasuj = Config.ReadBoolValue(s, "dopasuj", dopasuj);
            DPI = Config.ReadIntValue(s, "DPI", DPI);
            pion = Config.ReadBoolValue(s, "pion", pion);
            poziom = Config.ReadBoolValue(s, "poziom", poziom);

            // Must be set before paper sizes are listed, because PaperSizes belongs to the
            // selected printer.
            // With no name stored, or the default printer chosen, the document keeps the system's
            // default printer, as prepare does.
            if (nazwa != "" && !drukarka_default)
                printDocument1.PrinterSettings.PrinterName = nazwa;//używana drukarka 

            //paperType
            foreach (PaperSize ps in printDocument1.DefaultPageSettings.PrinterSettings.PaperSizes)
                if (ps.PaperName == paper_type)
                    printDocument1.DefaultPageSettings.PaperSize = ps;

            //margines 
            printDocument1.DefaultPageSettings.Margins = new Margins(margines, margines, margines, margines);
            // Set after the paper loop above. When no listed paper matches PageName, as with an
            // empty name, the printer's own default paper stays; if several match, the last one
            // wins.
            printDocument1.DefaultPageSettings.Landscape = landscape;

        }

        /// <summary>
        /// Lets callers read or force the flag that Initialize and Dispose keep.
        /// </summary>
        public static bool init
        {
            get { return _init; }
            set { _init = value; }
        }
        //inicjuj 
        public static void Initialize()
        {
            // Guarded so that repeated print calls reuse the one instance along with its dialogs
            // and document.
            if (_init == false)
            {
                _printer = new _do_not_use_directly();
                _init = true;
            }
        }

        /// <summary>
        /// Releases the shared instance's dialogs and document. Clearing the flag makes the next
        /// Initialize build a new instance.
        /// </summary>
        public static void Dispose()
        {
            if (_init == true)
                _printer.Dispose();
            _init = false;
        }

        /// <summary>
        /// drukuje dane z dtGrida w wyznaczony sposób
        /// </summary>
        public static void print(bool preview, bool printer_setup, string tytul, ref DataGridView grid, Font font, bool withForm = false, bool demo = false, bool WithFotter = false)
        {

            // Exceptions raised before the instance's own try blocks, for example in
            // configurePrinter or prepare, are caught here, logged and shown.
            try
            {
                Initialize();
                LOAD();
                // Both flags persist on the shared instance, so they are set again before every
                // print.
                _printer.printDemoWatermark = demo;
                _printer.WithFotter = WithFotter;
                // Without preview, printer_setup decides between showing the print dialog and
                // printing straight to the chosen printer. The preview path shows the print dialog
                // first.
                if (preview == false)
                    _printer.print(printer_setup, tytul, ref grid, font, withForm);
                else
                    _printer.print_with_preview(tytul, ref grid, font);
            }
            catch (Exception ex)
            {
                Log.AddSysExc(ex);
                MessageBox.Show(LANG.Lang.translate(Section, "PrinterInitErr", "Error initializing printing!!!", "Błąd podczas inicjowania drukowania !!!"), LANG.Lang.ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Each value is read with its current value as the fallback, so a missing key keeps
        /// whatever the field already holds.
        /// </summary>
        internal static void LOAD()
        {
            string s = Config.machine(Section);
            useColors = Config.ReadBoolValue(s, "gridWithColors", useColors);
            useHorizontalLines = Config.ReadBoolValue(s, "horizontalLines", useHorizontalLines);
            useVerticalLines = Config.ReadBoolValue(s, "verticalLines", useVerticalLines);
            verticalLineWidth = Config.ReadDoubleValue(s, "verticalLineWidth", verticalLineWidth);
            horizontalLineWidth = Config.ReadDoubleValue(s, "horizontalLineWidth", horizontalLineWidth);
        }
    }
    //metody i klauzule do drukowania
    public class _do_not_use_directly : IDisposable
    {
        /// <summary>
        /// Title drawn on page 1 and after break rows, and also used as the document name.
        /// </summary>
        private string _tytul = "";
        private DataGridView dataGridView1;
        private PrintPreviewDialog printPreviewDialog1;
        private PrintDocument printDocument1;
        private PrintDialog printDialog1;
        private Font _font;
        /// <summary>
        /// Graphics of the page being drawn, taken from the page event. DrawString and the drawing
        /// methods need it set before they run.
        /// </summary>
        private Graphics g;
        /// <summary>
        /// Left edge of the table, recomputed for every page to centre the table. DrawString also
        /// adds it for alignment types other than 1 to 3.
        /// </summary>
        private int lm;
        /// <summary>
        /// Row height, recomputed for every page as one and a half times the height of "Dy" in
        /// _font. The 35 holds only until then.
        /// </summary>
        private int lineH = 35;
        /// <summary>
        /// Gap from the top of a row down to its text: half of the extra height in lineH.
        /// </summary>
        private int lOfs = 10;
        /// <summary>
        /// The page's margin bounds. With the origin at the margins, the drawing uses its Width and
        /// Height as the limits that columns and rows must stay within.
        /// </summary>
        private Rectangle rect;
        /// <summary>
        /// Drawing cursors. rowPosition is the top of the next line and columnPosition the left
        /// edge of the next cell, both measured from the margin origin.
        /// </summary>
        private int rowPosition;
        private int columnPosition;
        /// <summary>
        /// Width of the row-number column: 30, plus 10 above 99 rows and another 10 above 999 rows.
        /// </summary>
        private int firstColumn;
        /// <summary>
        /// Index of the grid row that the next page starts with.
        /// </summary>
        private int curr_row;
        private int curr_page;
        /// <summary>
        /// Estimated page count shown as "of N". It is computed when page 1 fills up, and prepare
        /// sets it to 1.
        /// </summary>
        private int pages;
        /// <summary>
        /// PrintPage draws the table only while this is 0, the value prepare sets.
        /// </summary>
        private int print_type;
        private Pen hPen, vPen;
        public bool printDemoWatermark = false;
        /// <summary>
        /// Set on page 1 when break rows exist. The footer then shows only the page number.
        /// </summary>
        private bool havePageBreaks;
        /// <summary>
        /// Optional progress window. PrintPage updates it and closes it after the last page, or
        /// when its canceled flag is set.
        /// </summary>
        private PrintingNow pNow;
        public bool WithFotter = false;

        /// <summary>
        /// Translation section for the page labels and the error messages.
        /// </summary>
        private string sect = "PRINTER";

        // wstępnie tworzony i inicjowany jest niedostępny dla użytkownika obiekt
        public _do_not_use_directly()
        {
            InitializeComponent();
        }

        // inicjujemy elementy
        private void InitializeComponent()
        {
            printDocument1 = new PrintDocument();
            printPreviewDialog1 = new PrintPreviewDialog();
            printDialog1 = new PrintDialog
            {
                UseEXDialog = true,
                Document = printDocument1
            };

            printPreviewDialog1.Document = printDocument1;
            printDocument1.PrintPage += new PrintPageEventHandler(printDocument1_PrintPage);
            // Each run, the preview's and the print after it, starts again from the first row.
            printDocument1.BeginPrint += (sender, e) => { curr_page = printer.start_page; curr_row = 0; };

            printPreviewDialog1.Width = 1200;
            printPreviewDialog1.Height = 800;

            printDocument1.DefaultPageSettings.Margins.Bottom = 18;
            printDocument1.DefaultPageSettings.Margins.Left = 15;
            printDocument1.DefaultPageSettings.Margins.Right = 10;
            printDocument1.DefaultPageSettings.Margins.Top = 15;
            printDocument1.OriginAtMargins = true;
        }

        //wydruk 
        private void printDocument1_PrintPage(object sender, PrintPageEventArgs e)
        {
            // Mono leaves out OriginAtMargins and hands every page the same printer Graphics. On its
            // PostScript printer, whose Graphics has the printer's resolution where a preview page
            // has the screen's, text also takes 1/100 inch units for points while lines convert
            // them; drawing in points with the world scaled by 72/100 puts both where they belong.
            if (Type.GetType("Mono.Runtime") != null)
            {
                // Clears whatever the shared Graphics kept from the previous page before moving
                // the origin to the margin.
                e.Graphics.ResetTransform();
                e.Graphics.TranslateTransform(e.MarginBounds.X, e.MarginBounds.Y);
                if (e.Graphics.DpiX == e.PageSettings.PrinterResolution.X)
                {
                    e.Graphics.PageUnit = GraphicsUnit.Point;
                    e.Graphics.ScaleTransform(0.72f, 0.72f, MatrixOrder.Append);
                }
            }
            if (print_type == 0)
            {
                // Reports the page about to be drawn and the current page estimate.
                if (pNow != null)
                {
                    pNow.UpdatePrinting(curr_page, pages);
                }
                g = e.Graphics;
                rect = e.MarginBounds;

                // Example: a "Dy" height of 20 gives lineH = 30 and lOfs = |20 - 30| / 2 = 5, so
                // text sits 5 units below the row top, centred in the row.
                float h = e.Graphics.MeasureString("Dy", _font).Height;
                lineH = (int)(h + (h * 0.5f));
                lOfs = (int)Math.Abs((h - lineH) / 2.0f);
                // Draws this page starting from curr_row, with no extra vertical offset, and
                // returns whether rows remain for another page.
                e.HasMorePages = DrawDataGridView(0);
                printer.printEndedWithPage = curr_page;

                if (pNow != null && pNow.IsDisposed == false)
                {
                    // Cancelling through the window forces HasMorePages to false, which ends the
                    // job after this page.
                    if (e.HasMorePages == false || pNow.canceled)
                    {
                        pNow.working = false;
                        pNow.Close();
                        pNow = null;
                        e.HasMorePages = false;
                    }
                    else
                    {
                        // curr_page has already moved on to the next page at this point.
                        pNow.UpdatePrinting(curr_page, pages);
                    }
                }
            }

            // WATERMARK DANYCH DEMO (powtarzalny tekst po stronie)
            if (printDemoWatermark)
            {
                // Drawn after the table so that it lies over it on every page, using the Graphics
                // and bounds kept above.
                WatermarkHelper.DrawDemoWatermark(g, rect, 120);
            }
        }

        /// <summary>
        /// metoda rysuje napis w grafice
        /// </summary>
        private void DrawString(string tekst, Font myfont, RectangleF rect, int type, float x, float y)
        {
            // Only the width of rect is used. The text is placed from x, not from rect's position.
            float width = rect.Width;
            float x1;
            float txt_width = g.MeasureString(tekst, myfont).Width;
            //jeśli jest za duży to zmniejszam 
            if (txt_width > width)
            {
                string t = tekst;
                // Drops characters from the end until the text plus one dot fits. This can empty
                // the text, which then prints as ".." when the original had two or more
                // characters.
                while (tekst.Length > 0 && g.MeasureString(tekst + ".", myfont).Width > width)
                    tekst = tekst.Remove(tekst.Length - 1);

                // Example: a 10-character text cut down to 7 becomes those 7 plus "..", while one
                // cut down to 9 is drawn whole.
                if (tekst.Length + 1 < t.Length)
                    tekst = tekst + ".."; //trzeba bo w rzeczywistości jest inny niż w krótkim!!!
                else
                    tekst = t;

                txt_width = g.MeasureString(tekst, myfont).Width;

            }

            // Types 1 and 2 align within width starting from x. For x 100, width 80 and text 30
            // wide, right gives 150 and centre gives 125. Type 3 starts at x, and any other type
            // at x + lm.
            switch (type)
            {
                case 1:
                    x1 = x + width - txt_width;//do prawej
                    break;
                case 2:
                    x1 = x + (width - txt_width) / 2;//do środka
                    break;
                case 3:
                    x1 = x;
                    break;
                default:
                    x1 = x + lm;
                    break;
            }

            g.DrawString(tekst, myfont, Brushes.Black, x1, y);
        }

        /// <summary>
        /// Same truncation and placement as the overload above, but drawn in colour C with a brush
        /// that is disposed after the call.
        /// </summary>
        private void DrawString(string tekst, Font myfont, RectangleF rect, int type, float x, float y, Color C)
        {
            float width = rect.Width;
            float x1;
            float txt_width = g.MeasureString(tekst, myfont).Width;
            //jeśli jest za duży to zmniejszam 
            if (txt_width > width)
            {
                string t = tekst;
                while (tekst.Length > 0 && g.MeasureString(tekst + ".", myfont).Width > width)
                    tekst = tekst.Remove(tekst.Length - 1);

                if (tekst.Length + 1 < t.Length)
                    tekst = tekst + ".."; //trzeba bo w rzeczywistości jest inny niż w krótkim!!!
                else
                    tekst = t;

                txt_width = g.MeasureString(tekst, myfont).Width;
            }

            switch (type)
            {
                case 1:
                    x1 = x + width - txt_width;//do prawej
                    break;
                case 2:
                    x1 = x + (width - txt_width) / 2;//do środka
                    break;
                case 3:
                    x1 = x;
                    break;
                default:
                    x1 = x + lm;
                    break;
            }

            using var brush = new SolidBrush(C);
            g.DrawString(tekst, myfont, brush, x1, y);
        }

        /// <summary>
        /// Draws the grid onto a caller's page, starting from the first row. cp is the page number
        /// and p the total shown in the footer, and startOfset moves the table down by that amount.
        /// Returns whether rows remain, and also sets that on e.
        /// </summary>
        public bool DrawToGraphics(DataGridView grid, int startOfset, PrintPageEventArgs e, Font f, int cp, int p)
        {
            curr_page = cp;
            curr_row = 0;
            pages = p;
            g = e.Graphics;
            _font = f;
            dataGridView1 = grid;
            // The pens follow the grid's GridColor only when useColors is set.
            makePens(grid.GridColor);
            rect = e.MarginBounds;
            float h = e.Graphics.MeasureString("Dy", _font).Height;
            lineH = (int)(h + (h * 0.5f));
            lOfs = (int)Math.Abs((h - lineH) / 2.0f);
            e.HasMorePages = DrawDataGridView(startOfset);
            return e.HasMorePages;
        }

        //rysujemy datagrida
        private bool DrawDataGridView(int yOfs)
        {
            // The bold Arial 10 font is used only for the title.
            using (Font b_font = new Font("Arial", 10, FontStyle.Bold))
            {
                // Both cursors restart for every page.
                lm = 15;//lewy margines
                rowPosition = 15;//od poczatku rect        

                columnPosition = lm;

                // Print date, right-aligned across the page width at the top.
                DrawString(LANG.Lang.translate(sect, "PrintDate", "Print Date", "Data wydruku") + ": " + PROCKI.DateToStr(DateTime.Now, false, "."), _font, rect, 1, 0, 15);

                // The title goes on page 1 and on any page that follows a break row, and the table
                // then starts at 85. Otherwise it starts at 35; yOfs is added in both cases.
                if (curr_page == 1 || isNextPage())
                {
                    DrawString(_tytul, b_font, rect, 2, 0, 50);
                    rowPosition = 85 + yOfs;

                }
                else
                {
                    rowPosition = 35 + yOfs;
                }
                b_font.Dispose();
                int w2 = 0;
                // Example: 1500 rows make the number column 30 + 10 + 10 = 50 wide.
                firstColumn = 30;
                int rowCount = dataGridView1.Rows.Count;

                if (rowCount > 99) firstColumn += 10;
                if (rowCount > 999) firstColumn += 10;

                //jeśli rysujemy lp
                if (printer.drawLP)
                    columnPosition = columnPosition + firstColumn;

                // Adds up the widths of visible columns that still fit. A column too wide to fit
                // is passed over, but narrower ones after it can still be counted. w2 ends as the
                // right edge of the last column counted.
                foreach (DataGridViewColumn col in dataGridView1.Columns)
                {
                    if (col.Visible && columnPosition + col.Width < rect.Width)
                    {
                        columnPosition = columnPosition + col.Width;
                        w2 = columnPosition;
                    }
                }
                // Centres the table, capped at an eighth of the page width. Example: width 780,
                // numbers 30 and columns 200 and 300 give w2 = 15 + 30 + 500 = 545, so lm = 15 +
                // 117 = 132, which is cut to 97. With no fitting column, w2 stays 0 and lm also
                // ends at 97.
                lm = lm + ((rect.Width - w2) / 2);
                if (lm > rect.Width / 8)
                {
                    lm = rect.Width / 8;
                }

                columnPosition = lm;

                // Headers are drawn only when the grid shows them. Otherwise the rows start at the
                // position set above.
                if (dataGridView1.ColumnHeadersVisible)
                {
                    using (Font boldFont = new Font(_font, FontStyle.Bold))
                    {
                        DrawHeader(boldFont);
                    }
                }
                // True when the page filled up or hit a break row.
                return DrawGridBody();
            }
        }

        /// <summary>
        /// True when the row just before the next page's first row is a break row. It is false on
        /// the first page and once every row has been printed.
        /// </summary>
        private bool isNextPage()
        {
            if (curr_row > 0 && curr_row < dataGridView1.Rows.Count)
                if (goToNextPage(dataGridView1.Rows[curr_row - 1]))
                    return true;
            return false;
        }

        private bool goToNextPage(DataGridViewRow dr)
        {
            // A break row is one whose first cell's value converts to a single newline. Rows
            // without cells, or with a null first value, never count.
            if (printer.detectPageBreaks && dr.Cells.Count > 0 && dr.Cells[0].Value != null && dr.Cells[0].Value.ToString() == "\n")
                return true;
            else
                return false;
        }


        //rysujemy grid ciąg dalszy
        private bool DrawGridBody()
        {
            // vl insets text and numbers 3 units from the left line when vertical lines are drawn.
            int vl = 0;
            if (printer.useVerticalLines) vl = 3;

            for (int j = curr_row; j < dataGridView1.Rows.Count; j++)
            {
                Font F1;

                DataGridViewRow dRow = dataGridView1.Rows[j];
                // Hidden rows are skipped but still count in j, so the printed numbers keep the
                // grid's row positions and show gaps.
                if (dRow.Visible)
                {
                    if (dRow.DefaultCellStyle.Font != null)
                        F1 = dRow.DefaultCellStyle.Font;
                    else
                        F1 = _font;

                    columnPosition = lm;//startuj od lewej

                    //jeśli rysujemy lp
                    if (printer.drawLP == true)
                    {
                        if (printer.useColors)
                        {
                            // The number cell takes the row's inherited back colour, or the first
                            // cell's own style colour when the row's colour is white.
                            Color bc = dRow.InheritedStyle.BackColor;

                            if (bc == Color.White)
                                bc = dRow.Cells[0].Style.BackColor;

                            using var fill = new SolidBrush(bc);
                            g.FillRectangle(fill, columnPosition, rowPosition, firstColumn, lineH);
                        }

                        if (printer.useVerticalLines)
                            g.DrawLine(vPen, new Point(columnPosition, rowPosition), new Point(columnPosition, rowPosition + lineH));

                        // Numbers are drawn in _font whatever font the row uses, and they count
                        // from 1.
                        g.DrawString(Convert.ToString(j + 1), _font, Brushes.Black, columnPosition + vl, rowPosition + lOfs);
                        columnPosition = columnPosition + firstColumn;
                    }

                    for (int i = 0; i < dRow.Cells.Count; i++)
                    {
                        if (dRow.Cells[i].Visible)
                        {
                            try
                            {
                                if (printer.useColors)
                                {
                                    if (columnPosition + dRow.Cells[i].Size.Width < rect.Width)
                                    {
                                        Color bc = dRow.InheritedStyle.BackColor;

                                        if (bc == Color.White)
                                            bc = dRow.Cells[i].Style.BackColor;

                                        using var fill = new SolidBrush(bc);
                                        g.FillRectangle(fill, columnPosition, rowPosition, dRow.Cells[i].Size.Width, lineH);
                                    }
                                }
                                if (printer.useVerticalLines)
                                    g.DrawLine(vPen, new Point(columnPosition, rowPosition), new Point(columnPosition, rowPosition + lineH));

                                //alignment
                                DataGridViewContentAlignment align = dRow.Cells[i].InheritedStyle.Alignment;

                                int ar;
                                // Maps the cell's alignment to DrawString's types: right to 1,
                                // centre to 2, and left or unset to 3, which starts at the cell's
                                // own left edge.
                                switch (align)
                                {
                                    case DataGridViewContentAlignment.TopRight:
                                    case DataGridViewContentAlignment.MiddleRight:
                                    case DataGridViewContentAlignment.BottomRight:
                                        ar = 1;
                                        break;
                                    case DataGridViewContentAlignment.TopCenter:
                                    case DataGridViewContentAlignment.MiddleCenter:
                                    case DataGridViewContentAlignment.BottomCenter:
                                        ar = 2;
                                        break;
                                    default:
                                        ar = 3;
                                        break;
                                }
                                Color col1 = Color.Black;
                                if (printer.useColors)
                                {
                                    if (dRow.Cells[i].Style != null)
                                        col1 = dRow.Cells[i].Style.ForeColor;
                                    else
                                        col1 = dRow.InheritedStyle.ForeColor;
                                    // An unset ForeColor is Color.Empty, whose alpha is 0, so it
                                    // prints black rather than invisible.
                                    if (col1.A < 1)
                                        col1 = Color.Black;

                                }

                                // The cell's font comes first, then the row's default font, then
                                // the font passed to print.
                                if (dRow.Cells[i].Style != null && dRow.Cells[i].Style.Font != null)
                                    F1 = dRow.Cells[i].Style.Font;
                                else if (dRow.DefaultCellStyle.Font != null)
                                    F1 = dRow.DefaultCellStyle.Font;
                                else
                                    F1 = _font;

                                // A cell is drawn and advanced over only while its right edge
                                // stays within the page width. A cell that does not fit is left
                                // out, and the next cell is tried at the same position.
                                if (columnPosition + dRow.Cells[i].Size.Width < rect.Width)
                                {
                                    object value = null;
                                    if (dRow.Cells[i] != null)
                                        value = dRow.Cells[i].Value;//wartość komórki

                                    if (value is DateTime)
                                    {
                                        // A failing date conversion is caught here, so the cell
                                        // stays blank but the position still advances.
                                        try
                                        {
                                            string s = PROCKI.DateTimeToStr(Convert.ToDateTime(value), false, "-", ":", " ", true);
                                            DrawString(s, F1, RectangleF.FromLTRB(0, 0, dRow.Cells[i].Size.Width, 0), ar, columnPosition + vl, rowPosition + lOfs, col1);
                                        }
                                        catch { }
                                    }

                                    else if (value is bool)
                                    {
                                        // Draws a 10-unit box whose left edge sits 10 units left
                                        // of the cell's middle, with a two-stroke tick when the
                                        // value is true.
                                        int check = columnPosition + dRow.Cells[i].Size.Width / 2 - 10;
                                        int rowCheck = rowPosition + lOfs;

                                        g.DrawRectangle(Pens.Black, check, rowCheck, 10, 10);
                                        if (Convert.ToBoolean(value))
                                        {
                                            using Pen penCheck = new Pen(Color.Black, 2);
                                            g.DrawLine(penCheck, check + 2, rowCheck + 5, check + 5, rowCheck + 8);
                                            g.DrawLine(penCheck, check + 8, rowCheck + 3, check + 5, rowCheck + 8);
                                        }
                                    }
                                    else if (value is Image)
                                    {
                                        Image img = (Image)value;
                                        if (img != null)
                                        {
                                            int imgX;
                                            int imgY = rowPosition;
                                            // Scales the image to the row height while keeping its
                                            // proportions, then centres it. Example: a 100 by 50
                                            // image in rows 30 high is drawn 60 wide.
                                            int imgWidth = (int)(img.Width * ((float)lineH / img.Height));
                                            imgX = columnPosition + ((dRow.Cells[i].Size.Width - imgWidth) / 2);


                                            g.DrawImage(img, imgX, imgY, imgWidth, lineH);
                                        }
                                    }
                                    else
                                    {
                                        string txt = "";
                                        // Database nulls print as empty text. 5 units are kept
                                        // clear at the cell's right edge.
                                        if (!PROCKI.isDBNull(value))
                                            txt = value.ToString();

                                        DrawString(txt, F1, RectangleF.FromLTRB(0, 0, dRow.Cells[i].Size.Width - 5, 0), ar, columnPosition + vl, rowPosition + lOfs, col1);
                                    }

                                    // Reached only when the cell drew without an exception. A cell
                                    // that throws is skipped by the empty catch below without
                                    // advancing, so the cells after it shift left.
                                    columnPosition = columnPosition + dRow.Cells[i].Size.Width;
                                }
                            }
                            catch { }
                        }
                    }
                    // Closes the row with a line at its right edge.
                    if (printer.useVerticalLines)
                        g.DrawLine(vPen, new Point(columnPosition, rowPosition), new Point(columnPosition, rowPosition + lineH));


                    // Each row gets a line along its top. The line under the last row of a page is
                    // drawn when the page ends.
                    if (printer.useHorizontalLines)
                        g.DrawLine(hPen, new Point(lm, rowPosition), new Point(columnPosition, rowPosition));

                    rowPosition = rowPosition + lineH;

                    // The page ends when this row's bottom passes 40 units above the bottom margin
                    // and rows remain, or when the row is a break row.
                    if (((rowPosition > rect.Height - 40) && (j < dataGridView1.Rows.Count - 1)) || goToNextPage(dRow))
                    {
                        //obliczenie ilości strona tylko raz
                        if (curr_page == 1)
                        {
                            // The total is estimated only when page 1 ends, and later pages reuse
                            // it.
                            havePageBreaks = false;
                            if ((rowPosition > rect.Height - 40) && (j < dataGridView1.Rows.Count - 1))
                            {
                                int storedRow = j + 1;
                                // Estimates the rows per later page, which carry no title,
                                // starting from the rows that fitted on page 1. Example: height
                                // 1000, lineH 30 and 30 rows on page 1 give 30 × 30 = 900, which
                                // is neither below 895 nor above 925, so 30 rows per page.
                                int ilWierszy1 = j + 1;
                                //pominiecie tytulu
                                while (ilWierszy1 * lineH < rect.Height - 75 - lineH) ilWierszy1++;

                                if (ilWierszy1 * lineH > rect.Height - 75)
                                    ilWierszy1--;

                                // Continuing that example, 100 rows give 1 + ceil((100 - 30) / 30)
                                // = 4 pages.
                                pages = 1 + (int)Math.Ceiling((((double)dataGridView1.Rows.Count) - storedRow) / (ilWierszy1));


                            }
                            else
                            {
                                //nie będzie stron więcej niż 1
                                double wiersze = (rect.Height - 40) * (j + 1) / rowPosition;
                                // Here page 1 ended on a break row. wiersze is worked out in
                                // integers before it becomes a double. Example: height 1000, 10
                                // rows and rowPosition 385 give 960 × 10 / 385 = 24, and 100 rows
                                // give (100 - 1) / 24 = 4.125, cut to 4.
                                pages = (int)((dataGridView1.Rows.Count - 1) / wiersze);
                            }
                            //zmiana 20211020 uwzględnię rozpoznawanie przejścia w nową stronę
                            if (printer.detectPageBreaks)
                            {
                                // Every break row adds one page to the estimate and switches the
                                // footer to show the page number alone.
                                for (int i = 0; i < dataGridView1.Rows.Count; i++)
                                {
                                    DataGridViewRow r = dataGridView1.Rows[i];
                                    if (r.Cells.Count > 0 && r.Cells[0].Value != null && r.Cells[0].Value.ToString() == "\n")
                                    {
                                        pages++;
                                        havePageBreaks = true;
                                    }
                                }
                            }

                        }

                        // Footer on the bottom line, right-aligned, with the total only when no
                        // break rows were found.
                        if (havePageBreaks == false)
                        {
                            DrawString(LANG.Lang.translate(sect, "Page", "Page", "Strona") + " " + curr_page.ToString() + " " + LANG.Lang.OF + " " + pages.ToString(), _font, rect, 1, 0, rect.Height - 15);
                        }
                        else
                        {
                            DrawString(LANG.Lang.translate(sect, "Page", "Page", "Strona") + " " + curr_page.ToString(), _font, rect, 1, 0, rect.Height - 15);
                        }

                        if (WithFotter)
                        {
                            // The footer text is drawn from the left edge, on the same line as the
                            // page number.
                            DrawString(WatermarkHelper.FooterText, _font, rect, 3, 0, rect.Height - 15);
                        }
                        // The next page resumes after this row.
                        curr_row = j + 1;
                        curr_page++;

                        if (printer.useHorizontalLines)
                            g.DrawLine(hPen, new Point(lm, rowPosition), new Point(columnPosition, rowPosition));
                        return true;
                    }

                }
            }
            // All rows are printed, so the last row gets its bottom line, the footer is drawn, and
            // false ends the job. A job that fits on one page keeps the pages value set by prepare
            // or passed in by the caller.
            if (printer.useHorizontalLines)
                g.DrawLine(hPen, new Point(lm, rowPosition), new Point(columnPosition, rowPosition));

            if (havePageBreaks == false)
            {
                DrawString(LANG.Lang.translate(sect, "Page", "Page", "Strona") + " " + curr_page.ToString() + " " + LANG.Lang.OF + " " + pages.ToString(), _font, rect, 1, 0, rect.Height - 15);
            }
            else
            {
                DrawString(LANG.Lang.translate(sect, "Page", "Page", "Strona") + " " + curr_page.ToString(), _font, rect, 1, 0, rect.Height - 15);
            }

            if (WithFotter)
            {
                DrawString(WatermarkHelper.FooterText, _font, rect, 3, 0, rect.Height - 15);
            }
            return false;
        }

        //rysujemy naglowek gridAgenda
        private int DrawHeader(Font boldFont)
        {
            //jeśli rysujemy lp
            if (printer.drawLP == true)
            {
                // Number header, in the bold font, at the table's left edge.
                g.DrawString(LANG.Lang.translate(sect, "No.", "No.", "Lp"), boldFont, Brushes.Black, columnPosition, rowPosition);
                columnPosition = columnPosition + firstColumn;
            }


            int ar;

            foreach (DataGridViewColumn col in dataGridView1.Columns)
            {
                {
                    // Tested against the page width in the same way as the body's cells.
                    if (col.Visible && columnPosition + col.Width < rect.Width)
                    {
                        ar = 3;
                        // One alignment, taken from the grid's default header style, applies to
                        // every header: right maps to 1, centre to 2, and anything else to 3.
                        if (dataGridView1.ColumnHeadersDefaultCellStyle.Alignment == DataGridViewContentAlignment.MiddleRight || dataGridView1.ColumnHeadersDefaultCellStyle.Alignment == DataGridViewContentAlignment.BottomRight || dataGridView1.ColumnHeadersDefaultCellStyle.Alignment == DataGridViewContentAlignment.TopRight) ar = 1;
                        if (dataGridView1.ColumnHeadersDefaultCellStyle.Alignment == DataGridViewContentAlignment.MiddleCenter || dataGridView1.ColumnHeadersDefaultCellStyle.Alignment == DataGridViewContentAlignment.BottomCenter || dataGridView1.ColumnHeadersDefaultCellStyle.Alignment == DataGridViewContentAlignment.TopCenter) ar = 2;

                        DrawString(col.HeaderText, boldFont, RectangleF.FromLTRB(0, 0, col.Width, 0), ar, columnPosition, rowPosition);
                        columnPosition = columnPosition + col.Width;

                    }
                }
            }
            // Rows start one and a quarter bold line heights below the top of the header. The
            // returned right edge is not used by DrawDataGridView.
            float h = g.MeasureString("Dy", boldFont).Height;
            rowPosition = rowPosition + (int)(h + (h * 0.25f));
            return columnPosition;//koniec etykiet w wierszu

        }

        //pióra linii siatki, z ustawień szerokości i kolorów
        private void makePens(Color gc)
        {
            // Pens from an earlier print are disposed before new ones replace them.
            hPen?.Dispose();
            vPen?.Dispose();
            // Black pens unless useColors is set, in which case the grid's colour is used.
            hPen = new Pen(Color.Black, (float)printer.horizontalLineWidth);
            vPen = new Pen(Color.Black, (float)printer.verticalLineWidth);
            if (printer.useColors)
            {
                hPen.Dispose();
                vPen.Dispose();
                hPen = new Pen(gc, (float)printer.horizontalLineWidth);
                vPen = new Pen(gc, (float)printer.verticalLineWidth);
            }
        }

        /// <summary>
        /// Runs after configurePrinter in both print paths, so its choice of printer is the one
        /// that takes effect.
        /// </summary>
        private void prepare(Color gc)
        {
            makePens(gc);

            // The system default when drukarka_default is set, otherwise the stored name. It is
            // given to both the document and the dialog, so the dialog opens on that printer.
            string s = printer.drukarka_nazwa;
            if (printer.drukarka_default)
                s = printer.GetDefaultPrinterName();

            printDocument1.PrinterSettings.PrinterName = s;//używana drukarka 

            printDialog1.PrinterSettings.PrinterName = s; //używana drukarka 
            // The counters restart here and again in BeginPrint. print_type 0 enables drawing in
            // PrintPage.
            curr_page = printer.start_page;
            curr_row = 0;
            pages = 1;
            print_type = 0;
        }
        //drukowanie danych (z podglądem)
        public void print_with_preview(string tytul, ref DataGridView grid, Font font)
        {
            // configurePrinter sets the page, paper and margins, and then prepare picks the
            // printer and resets the counters.
            printer.configurePrinter(printDocument1);
            prepare(grid.GridColor);

            _tytul = tytul;
            dataGridView1 = grid;
            printDocument1.DocumentName = tytul;
            _font = font;
            try
            {
                Log.Add("[DRUKOWANIE] z podglądem");
                // Cancelling the print dialog skips both the preview and the print. With OK, the
                // preview is shown, and printing follows only if it returns OK.
                if (printDialog1.ShowDialog() == DialogResult.OK)
                {
                    // Mono's preview keeps a status-dialog controller it finds on the document, as
                    // the print dialog leaves one, and so prints instead; it wraps its own preview
                    // controller around a plain one, which is put back for the print.
                    PrintController toPrinter = printDocument1.PrintController;
                    printDocument1.PrintController = new PreviewPrintController();
                    DialogResult previewed = printPreviewDialog1.ShowDialog();
                    printDocument1.PrintController = toPrinter;
                    if (previewed == DialogResult.OK)
                    {
                        // Printing draws the pages again from the first row, because BeginPrint
                        // resets the counters.
                        printDocument1.Print();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.AddSysExc(ex);
                MessageBox.Show(LANG.Lang.translate(sect, "PrintERR", "Error while printing!!!", "Błąd podczas drukowania !!!"), LANG.Lang.ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public void print(bool show, string tytul, ref DataGridView grid, Font font, bool withForm = false)
        {
            printer.configurePrinter(printDocument1);
            prepare(grid.GridColor);

            _tytul = tytul;
            dataGridView1 = grid;
            printDocument1.DocumentName = tytul;
            _font = font;

            // The progress window is shown and gets a chance to paint through Application.DoEvents
            // before printing begins. Without withForm, any window left from an earlier run is
            // closed.
            if (withForm)
            {
                if (pNow == null || pNow.IsDisposed)
                {
                    pNow = new PrintingNow();
                }

                pNow.Show();
                Application.DoEvents();
            }
            else
            {
                if (pNow != null && pNow.IsDisposed == false)
                {
                    pNow.working = false;
                    pNow.Close();
                    pNow = null;
                }
            }

            try
            {
                Log.Add("[DRUKOWANIE] bez podglądu");
                if (show)
                {
                    if (printDialog1.ShowDialog() == DialogResult.OK)
                        printDocument1.Print();
                    else if (pNow != null && pNow.IsDisposed == false)
                    {
                        // Nothing prints, so the progress window shown above closes.
                        pNow.working = false;
                        pNow.Close();
                        pNow = null;
                    }
                }
                else
                {
                    // StandardPrintController prints without a status dialog. It stays set on the
                    // document for later runs.
                    printDocument1.PrintController = new StandardPrintController();
                    printDocument1.Print();
                }

            }
            catch (Exception ex)
            {
                Log.AddSysExc(ex);
                MessageBox.Show(LANG.Lang.translate(sect, "PrintERR", "Error while printing!!!", "Błąd podczas drukowania !!!"), LANG.Lang.ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Releases the dialogs and the document through the virtual overload, and then suppresses
        /// finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Nothing is released when called with false.
            if (!disposing) return;

            printPreviewDialog1?.Dispose();
            printPreviewDialog1 = null;

            printDialog1?.Dispose();
            printDialog1 = null;

            printDocument1?.Dispose();
            printDocument1 = null;

            // The font is the caller's, who may still draw with it, so it is only let go.
            _font = null;
            /* g – obiekt Graphics NIE powinien być dispose’owany */
        }
    }
}
