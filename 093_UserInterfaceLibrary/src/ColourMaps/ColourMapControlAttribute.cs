/*
 * Abstract attribute base that pairs a colour map's localisation key with the Type that implements
 * the built-in rendering. Derived attributes must supply ColourMapName, and they can read the
 * protected key to do so.
 */
using System;

namespace UserInterfaceLibrary.ColourMaps
{
    /// <summary>
    /// 内置数字高程模型渲染配色的类型标记
    /// </summary>
    public abstract class ColourMapControlAttribute : Attribute
    {
        /// <summary>
        /// 配色方案的本地化名称关键词
        /// </summary>
        protected string _colourmap_localisation;

        /// <summary>
        /// 内置数字高程模型渲染的类型
        /// </summary>
        private Type _colourmap_type;

        /// <summary>
        /// 配色方案的名称
        /// </summary>
        public abstract string ColourMapName { get; }

        /// <summary>
        /// 内置的数字高程模型渲染配色类型
        /// </summary>
        public Type ColourMapType => _colourmap_type;
        
        /// <summary>
        /// Both arguments are stored as given, with no null check.
        /// </summary>
        public ColourMapControlAttribute(string cmap_localiation, Type colourmap_type)
        {
            _colourmap_localisation = cmap_localiation;
            _colourmap_type = colourmap_type;
        }
    }
}
