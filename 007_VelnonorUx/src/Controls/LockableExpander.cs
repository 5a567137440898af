/*
 * Expander that adds two bindable flags, LockExpander (default false) and IsExpanderIconVisible
 * (default true), and uses a default style keyed to its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Velnonor.Ux.Controls
{
   public class LockableExpander : Expander
   {
       static LockableExpander()
       {
           DefaultStyleKeyProperty.OverrideMetadata(typeof(LockableExpander), new FrameworkPropertyMetadata(typeof(LockableExpander)));
       }

       /// <summary>
       /// Neither property is read in this class; any effect comes from a style or template that
       /// binds to it.
       /// </summary>
       public static readonly DependencyProperty LockExpanderProperty = DependencyProperty.Register("LockExpander", typeof(bool), typeof(LockableExpander), new UIPropertyMetadata(false));
       public bool LockExpander
       {
           get { return (bool)GetValue(LockExpanderProperty); }
           set { SetValue(LockExpanderProperty, value); }
       }

       public static readonly DependencyProperty IsExpanderIconVisibleProperty = DependencyProperty.Register("IsExpanderIconVisible", typeof(bool), typeof(LockableExpander), new UIPropertyMetadata(true));
       public bool IsExpanderIconVisible
       {
           get { return (bool)GetValue(IsExpanderIconVisibleProperty); }
           set { SetValue(IsExpanderIconVisibleProperty, value); }
       }
   }
}
