using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Brarevan.Graphs.Dialogs
{
    /// <summary>
    /// Логика взаимодействия для GraphPrintDialog.xaml
    /// </summary>
    public partial class GraphPrintDialog : Window
    {
        public GraphPrintDialog(GraphContainer content)
        {
            InitializeComponent();

            Owner = Application.Current.MainWindow;
            Title = "Печать";

            PageContent pageContent = new PageContent();
            FixedPage fixedPage = new FixedPage();

            TextBlock textBlock = new TextBlock();
            textBlock.Text = "Здесь распечатаны графики";
            FixedPage.SetLeft(textBlock, 30);
            FixedPage.SetTop(textBlock, 20);

            // WPF units are 1/96 inch, so 816 × 1056 is an 8.5 × 11 inch page.
            fixedPage.Width = 816;
            fixedPage.Height = 1056;
            fixedPage.Children.Add(textBlock);

            // !!! Заставляет элементы отобразиться
            System.Windows.Size pageSize = new System.Windows.Size(816, 1056);
            // Measure must run before Arrange, and both need the same page size so the caption is
            // placed within the page.
            fixedPage.Measure(pageSize);
            fixedPage.Arrange(new System.Windows.Rect(new System.Windows.Point(), pageSize));
            fixedPage.UpdateLayout();

            ((System.Windows.Markup.IAddChild)pageContent).AddChild(fixedPage);
            // The page appears in the viewer only after its PageContent is added to the document.
            fixDoc.Pages.Add(pageContent);
        }
    }
}
