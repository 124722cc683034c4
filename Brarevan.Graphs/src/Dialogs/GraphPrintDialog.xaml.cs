using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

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

            // The page previews the graphs; the viewer's Print command prints the container itself.
            Rectangle preview = new Rectangle { Width = 756, Fill = new VisualBrush(content) { Stretch = Stretch.Uniform } };
            preview.Height = content.ActualWidth > 0 ? 756 * content.ActualHeight / content.ActualWidth : 567;
            FixedPage.SetLeft(preview, 30);
            FixedPage.SetTop(preview, 20);
            Doc.CommandBindings.Add(new CommandBinding(ApplicationCommands.Print, (sender, e) =>
            {
                var dialog = new PrintDialog();
                if (dialog.ShowDialog() == true)
                    dialog.PrintVisual(content, Title);
            }));

            // WPF units are 1/96 inch, so 816 × 1056 is an 8.5 × 11 inch page.
            fixedPage.Width = 816;
            fixedPage.Height = 1056;
            fixedPage.Children.Add(preview);

            // !!! Заставляет элементы отобразиться
            System.Windows.Size pageSize = new System.Windows.Size(816, 1056);
            // Measure must run before Arrange, and both need the same page size so the preview is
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
