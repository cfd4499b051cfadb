// Stand-in for the Extended WPF Toolkit's Xceed.Wpf.Toolkit.PropertyGrid.PropertyGrid, which no registry
// serves: SelectedObject shows one editable row per public property of the object, grouped by its
// [Category], labelled by its [DisplayName], its [Description] shown below; a TextBox for text and
// numbers, a CheckBox for bool, a ComboBox for enums, each written back through the property's setter.
// RevertEvent is raised by the grid's context-menu command "Revert to defaults".
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit.PropertyGrid
{
    public class PropertyGrid : UserControl
    {
        public static readonly RoutedCommand RevertCommand = new RoutedCommand("Revert", typeof(PropertyGrid));

        public event ExecutedRoutedEventHandler RevertEvent;

        private readonly StackPanel rows = new StackPanel();
        private readonly TextBlock description = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(4), MinHeight = 40 };
        private object selectedObject;

        public PropertyGrid()
        {
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(description, Dock.Bottom);
            panel.Children.Add(description);
            panel.Children.Add(new ScrollViewer { Content = rows, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
            Content = panel;

            CommandBindings.Add(new CommandBinding(RevertCommand, (sender, e) =>
            {
                if (RevertEvent != null)
                    RevertEvent(this, e);
            }));
            ContextMenu = new ContextMenu();
            ContextMenu.Items.Add(new MenuItem { Header = "Revert to defaults", Command = RevertCommand, CommandTarget = this });
        }

        public object SelectedObject
        {
            get { return selectedObject; }
            set
            {
                selectedObject = value;
                rows.Children.Clear();
                description.Text = "";
                if (value == null)
                    return;
                foreach (IGrouping<string, PropertyDescriptor> category in TypeDescriptor.GetProperties(value).Cast<PropertyDescriptor>()
                    .Where(p => p.IsBrowsable).GroupBy(p => p.Category))
                {
                    rows.Children.Add(new TextBlock { Text = category.Key, FontWeight = FontWeights.Bold, Background = Brushes.LightGray, Padding = new Thickness(4, 2, 4, 2) });
                    foreach (PropertyDescriptor property in category)
                        rows.Children.Add(CreateRow(property));
                }
            }
        }

        private UIElement CreateRow(PropertyDescriptor property)
        {
            Grid row = new Grid();
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(200) });
            row.ColumnDefinitions.Add(new ColumnDefinition());
            row.Children.Add(new TextBlock { Text = property.DisplayName, Margin = new Thickness(12, 2, 4, 2), ToolTip = property.Description });

            object value = property.GetValue(selectedObject);
            Control editor;
            if (property.PropertyType == typeof(bool))
            {
                CheckBox box = new CheckBox { IsChecked = (bool)value, VerticalAlignment = VerticalAlignment.Center };
                box.Click += (sender, e) => property.SetValue(selectedObject, box.IsChecked == true);
                editor = box;
            }
            else if (property.PropertyType.IsEnum)
            {
                ComboBox box = new ComboBox { ItemsSource = Enum.GetValues(property.PropertyType), SelectedItem = value };
                box.SelectionChanged += (sender, e) => property.SetValue(selectedObject, box.SelectedItem);
                editor = box;
            }
            else
            {
                TextBox box = new TextBox { Text = Convert.ToString(value) };
                box.LostFocus += (sender, e) =>
                {
                    if (box.Text == Convert.ToString(property.GetValue(selectedObject)))
                        return;
                    // As with a binding, text that does not convert (or a setter that throws) leaves
                    // the property as it was; the box then shows what the property holds.
                    try
                    {
                        property.SetValue(selectedObject, property.Converter.ConvertFromString(box.Text));
                    }
                    catch (Exception)
                    {
                    }
                    box.Text = Convert.ToString(property.GetValue(selectedObject));
                };
                editor = box;
            }
            editor.Margin = new Thickness(2);
            editor.IsEnabled = !property.IsReadOnly;
            editor.GotFocus += (sender, e) => description.Text = property.DisplayName + "\r\n" + property.Description;
            Grid.SetColumn(editor, 1);
            row.Children.Add(editor);
            return row;
        }
    }
}
