/*
 * Lets a ListView gain extra combo-box columns through an attached property. ComboBoxDefinitions
 * holds ComboBoxDefinition entries; setting the property appends one GridViewColumn per entry,
 * with OptionName as its header and a ComboBox cell. The cells do not bind to the definitions.
 * Entry i's ComboBox binds to ComboBoxes[i].Options and ComboBoxes[i].SelectedOption on each row's
 * item, so row items need a ComboBoxes collection in the same order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace UserInterfaceLibrary.CustomWPFProperties
{
    /// <summary>
    /// 优化WPF原生ListView的交互以支持更多功能
    /// </summary>
    public class ComboBoxDefinition
    {
        public ObservableCollection<string> Options { get; set; } = default!;
        public string SelectedOption { get; set; } = default!;
        public string OptionName { get; set; } = default!;

        /// <summary>
        /// Shallow copy: the new definition shares the same Options collection, so an option added
        /// through either one shows in both.
        /// </summary>
        public ComboBoxDefinition Copy()
        {
            return new ComboBoxDefinition()
            {
                Options = Options,
                SelectedOption = SelectedOption,
                OptionName = OptionName
            };
        }
    }

    /// <summary>
    /// 包含表头和下拉菜单；类似DataGridComboBoxColumn
    /// </summary>
    public class ComboBoxDefinitions : IEnumerable
    {
        public ObservableCollection<ComboBoxDefinition> Definitions { get; set; } = default!;

        IEnumerator IEnumerable.GetEnumerator()
        {
            // Hands a snapshot array to GenericEnumerator, so changes to Definitions after this
            // point do not alter the items enumerated.
            var combos = Definitions.ToArray();
            return new UtilitiesLib.Collections.GenericEnumerator(combos);
        }
    }

    public class ListViewExtension
    {
        public static readonly DependencyProperty AdditionalComboBoxColumnsProperty =
            DependencyProperty.RegisterAttached(
                name: "AdditionalComboBoxColumns",
                propertyType: typeof(ComboBoxDefinitions),
                ownerType: typeof(ListViewExtension),
                defaultMetadata:new FrameworkPropertyMetadata(
                    defaultValue: null,
                    propertyChangedCallback: new PropertyChangedCallback(OnAdditionalComboBoxColumnsChanged)));

        public static ComboBoxDefinitions GetAdditionalComboBoxColumns(DependencyObject d)
        {
            return (ComboBoxDefinitions)d.GetValue(AdditionalComboBoxColumnsProperty);
        }

        public static void SetAdditionalComboBoxColumns(DependencyObject d, ComboBoxDefinitions value)
        {
            d.SetValue(AdditionalComboBoxColumnsProperty, value);
        }

        private static void OnAdditionalComboBoxColumnsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Preconditions: d is a ListView whose View is already a GridView, and the new value
            // is non-null.
            var listView = d as ListView;
            var combos = e.NewValue as ComboBoxDefinitions;

            var gridView = listView!.View as GridView;
            // Columns are only appended; setting the property again adds another set beside the
            // existing ones.
            for (int i = 0; i < combos!.Definitions.Count; i++)
            {
                var combo = combos.Definitions[i];
                var column = new GridViewColumn
                {
                    Header = combo.OptionName,
                };

                var dataTemplate = new DataTemplate();

                var comboBoxFactory = new FrameworkElementFactory(typeof(ComboBox));

                // for binding
                var itemSourceBinding = new Binding($"ComboBoxes[{i}].Options");
                comboBoxFactory.SetBinding(ItemsControl.ItemsSourceProperty, itemSourceBinding);

                var currentValueBinding = new Binding($"ComboBoxes[{i}].SelectedOption");
                // Selector.SelectedItem binds two-way by default, so a choice made in the cell
                // writes back to the row's ComboBoxes[i].SelectedOption.
                comboBoxFactory.SetBinding(Selector.SelectedItemProperty, currentValueBinding);

                dataTemplate.VisualTree = comboBoxFactory;

                column.CellTemplate = dataTemplate;

                gridView!.Columns.Add(column);
            }
        }
    }
}
