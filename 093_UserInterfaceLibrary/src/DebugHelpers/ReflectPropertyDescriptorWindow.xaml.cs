/*
 * Debug window that lists cached property descriptors whose value-changed handler table is
 * non-empty. It uses reflection to read the private static _propertyCache of
 * System.ComponentModel.ReflectTypeDescriptionProvider and each descriptor's private
 * valueChangedHandlers table. It then builds one ReflectPropertyDescriptorInfo per matching
 * descriptor, sorts them and publishes the list through ReflectProperties, both on construction
 * and on each refresh click.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.ComponentModel;
using System.Collections;
using System.Collections.ObjectModel;

namespace UserInterfaceLibrary.DebugHelpers
{
    public partial class ReflectPropertyDescriptorWindow : Window
    {
        /// <summary>
        /// The default metadata leaves the value null until the constructor fills it.
        /// </summary>
        public static readonly DependencyProperty ReflectPropertiesProperty = DependencyProperty.Register("ReflectProperties", typeof(ReadOnlyCollection<ReflectPropertyDescriptorInfo>), typeof(ReflectPropertyDescriptorWindow), new PropertyMetadata());

        public ReflectPropertyDescriptorWindow()
        {
            InitializeComponent();

            ReflectProperties = GetReflectPropertyDescriptorInfo();
        }

        public ReadOnlyCollection<ReflectPropertyDescriptorInfo> ReflectProperties
        {
            get => (ReadOnlyCollection<ReflectPropertyDescriptorInfo>)GetValue(ReflectPropertiesProperty);
            set => SetValue(ReflectPropertiesProperty, value);
        }

        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            ReflectProperties = GetReflectPropertyDescriptorInfo();
        }

        private static ReadOnlyCollection<ReflectPropertyDescriptorInfo> GetReflectPropertyDescriptorInfo()
        {
            List<ReflectPropertyDescriptorInfo> reflectPropertyDescriptors = [];

            // 使用反射找到私有的 _propertyCache 字段
            var reflectTypeDescriptionProviderType = typeof(PropertyDescriptor).Module.GetType("System.ComponentModel.ReflectTypeDescriptionProvider")!;
            // Relies on these private member names existing in the running framework. If
            // _propertyCache is not found, the null-forgiving access throws.
            var propertyCacheField = reflectTypeDescriptionProviderType.GetField("_propertyCache", BindingFlags.NonPublic | BindingFlags.Static);
            var propertyCache = (Hashtable?)propertyCacheField!.GetValue(null);

            if (propertyCache != null)
            {
                // 将哈希表复制到数组以避免枚举时修改的问题
                var propertyCacheCopy = new DictionaryEntry[propertyCache.Count];
                propertyCache.CopyTo(propertyCacheCopy, 0);

                var valueChangedHandlersField = typeof(PropertyDescriptor).GetField("valueChangedHandlers", BindingFlags.NonPublic | BindingFlags.Instance)!;

                foreach (var key in propertyCacheCopy)
                {
                    // Each cache entry maps a key to a PropertyDescriptor array; an entry with a
                    // null array is skipped.
                    var descriptors = (PropertyDescriptor[]?)key.Value;

                    if (descriptors == null)
                    {
                        continue;
                    }

                    foreach (var pd in descriptors)
                    {
                        // 使用反射获取 valueChangedHandlers 字段
                        var valueChangedHandlers = (Hashtable?)valueChangedHandlersField.GetValue(pd);

                        // Descriptors whose handler table is null or empty are left out. The
                        // reported count is the number of entries in that table, and the cache
                        // key's ToString serves as the owner label.
                        if (valueChangedHandlers != null && valueChangedHandlers.Count > 0)
                        {
                            reflectPropertyDescriptors.Add(new ReflectPropertyDescriptorInfo(key.Key.ToString()!, pd.Name, valueChangedHandlers.Count));
                        }
                    }
                }
            }

            // 对结果进行排序
            reflectPropertyDescriptors.Sort();

            // The sort above uses ReflectPropertyDescriptorInfo's default comparison. The caller
            // assigns the read-only wrapper to the dependency property.
            return reflectPropertyDescriptors.AsReadOnly();
        }
    }
}
