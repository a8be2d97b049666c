/*
 * Shows an order's dishes in a list that can be expanded or collapsed, sizing the list from its
 * dishes and colouring it by order status. Setting DishList computes three values: the full
 * height, the height of the first CountVisibilityElements rows, and how many dishes stay hidden.
 * The hidden count decides whether the expand button panel is shown. GetHeight measures both
 * heights. OrderStatus picks the brushes and, like DishList, the arrow icon paths, so either
 * property can be set first. The flip buttons' clicks swap which of the two buttons is visible.
 */
using Plugin.App.Enums;
using Plugin.App.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;
using System.Reflection;

namespace Plugin.App.Wpf.View.Order
{
    /// <summary>
    /// Логика взаимодействия для DishListController.xaml
    /// </summary>
    public partial class DishListController : UserControl
    {
        /// <summary>
        /// The icons folder is resolved next to the executing assembly, once per type. If the
        /// directory cannot be determined, the empty fallback makes the combined path relative.
        /// </summary>
        private static readonly string IconsPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty, @"App\Wpf\Resources\Icons");

        /// <summary>
        /// The change callback derives every layout value from the new list, reading HeightElement,
        /// CountVisibilityElements and OrderStatus as they stand at that moment.
        /// </summary>
        public static readonly DependencyProperty DishListProperty =
            DependencyProperty.Register(nameof(DishList), typeof(ObservableCollection<OrderDishDto>), typeof(DishListController),
                new PropertyMetadata(null, (o, args) =>
                {
                    // A null list is ignored, leaving the previous heights, hidden count and
                    // button text in place. The callback runs only when the property value is
                    // replaced, so adding items to the same collection or removing them does not
                    // rerun it.
                    if (o is DishListController dishListController && args.NewValue != null)
                    {
                        dishListController.DishList = (ObservableCollection<OrderDishDto>)args.NewValue;
                        // With the default row height of 10 and three visible rows, take five
                        // dishes with one modified. MaxHeightList is 4*10+20+4 = 64. If the
                        // modified dish is among the first three, ActualHeightList is 10+10+20+4 =
                        // 44.
                        dishListController.MaxHeightList = GetHeight(dishListController.DishList, dishListController.HeightElement);
                        dishListController.ActualHeightList = GetHeight(dishListController.DishList.Take(dishListController.CountVisibilityElements),
                            dishListController.HeightElement);
                        // Five dishes with three visible gives 2 hidden, while two dishes gives 0.
                        // The panel visibility is set directly below because the CountHideElements
                        // callback does not run when the value stays the same, for example 0 to 0.
                        dishListController.CountHideElements = dishListController.DishList.Count <= dishListController.CountVisibilityElements ? 0 :
                            dishListController.DishList.Count - dishListController.CountVisibilityElements;
                        dishListController.ButtonPanel.Visibility = dishListController.CountHideElements == 0
                            ? Visibility.Collapsed
                            : Visibility.Visible;
                        // The button text is the localized ShowAll format filled with the total
                        // dish count, then upper-cased.
                        dishListController.TextElementCollapseButton = string.Format(Plugin.App.Wpf.Resources.Localization.Widget.ShowAll,
                            dishListController.DishList.Count).ToUpper();
                        // New orders get the borderless arrow icons and every other status gets
                        // the bordered ones. The OrderStatus callback repeats the same choice.
                        dishListController.ArrowDownPath = dishListController.OrderStatus == DeliveryOrderStatus.New ? 
                            Path.Combine(IconsPath, "ArrowDownWithoutBorder.svg") : Path.Combine(IconsPath, "ArrowDownWithinBorder.svg"); 
                        dishListController.ArrowUpPath = dishListController.OrderStatus == DeliveryOrderStatus.New ? 
                            Path.Combine(IconsPath, "ArrowUpWithoutBorder.svg") : Path.Combine(IconsPath, "ArrowUpWithinBorder.svg"); 
                    }
                }));

        public static readonly DependencyProperty ArrowDownPathProperty =
            DependencyProperty.Register(nameof(ArrowDownPath), typeof(string), typeof(DishListController),
                new PropertyMetadata(null));

        public static readonly DependencyProperty ArrowUpPathProperty =
            DependencyProperty.Register(nameof(ArrowUpPath), typeof(string), typeof(DishListController),
                new PropertyMetadata(null));

        public static readonly DependencyProperty TextElementCollapseButtonProperty =
            DependencyProperty.Register(nameof(TextElementCollapseButton), typeof(string), typeof(DishListController),
                new PropertyMetadata(null));

        /// <summary>
        /// This is the row height used by GetHeight, with a default of 10. Its callback does not
        /// recompute the heights, so a new value only takes effect at the next DishList change or
        /// CountVisibilityElements change with a list present.
        /// </summary>
        public static readonly DependencyProperty HeightElementProperty =
            DependencyProperty.Register(nameof(HeightElement), typeof(double), typeof(DishListController),
                new PropertyMetadata(10.0, (o, args) =>
                {
                    if (o is DishListController dishListController)
                    {
                        dishListController.HeightElement = (double)args.NewValue;
                    }
                }));

        public static readonly DependencyProperty CountVisibilityElementsProperty =
            DependencyProperty.Register(nameof(CountVisibilityElements), typeof(int), typeof(DishListController),
                new PropertyMetadata(3, (o, args) =>
                {
                    // Before any list is set, the new count is only stored. With a list, only
                    // ActualHeightList is recomputed from the first rows, while CountHideElements
                    // and the button panel keep the values computed when the list was set.
                    if (o is DishListController dishListController && dishListController.DishList != null)
                    {
                        dishListController.CountVisibilityElements = (int)args.NewValue;
                        dishListController.ActualHeightList = GetHeight(dishListController.DishList.Take(dishListController.CountVisibilityElements),
                            dishListController.HeightElement);
                    }
                }));

        public static readonly DependencyProperty ActualHeightListProperty =
            DependencyProperty.Register(nameof(ActualHeightList), typeof(double), typeof(DishListController),
                new PropertyMetadata(0.0, (o, args) =>
                {
                    if (o is DishListController dishListController)
                    {
                        dishListController.ActualHeightList = (double)args.NewValue;
                    }
                }));

        public static readonly DependencyProperty MaxHeightListProperty =
            DependencyProperty.Register(nameof(MaxHeightList), typeof(double), typeof(DishListController),
                new PropertyMetadata(0.0, (o, args) =>
                {
                    if (o is DishListController dishListController)
                    {
                        dishListController.MaxHeightList = (double)args.NewValue;
                    }
                }));

        public static readonly DependencyProperty CountHideElementsProperty =
            DependencyProperty.Register(nameof(CountHideElements), typeof(int), typeof(DishListController),
                new PropertyMetadata(0, (o, args) =>
                {
                    if (o is DishListController dishListController)
                    {
                        dishListController.CountHideElements = (int)args.NewValue;
                        // Zero hidden dishes collapses the expand button panel, taking it out of
                        // layout, and any other count shows it.
                        dishListController.ButtonPanel.Visibility = (int)args.NewValue == 0 ? Visibility.Collapsed : Visibility.Visible;
                    }
                }));

        public static readonly DependencyProperty OrderStatusProperty =
            DependencyProperty.Register(nameof(OrderStatus), typeof(DeliveryOrderStatus), typeof(DishListController),
                new PropertyMetadata(DeliveryOrderStatus.New, (o, args) =>
                {
                    if (o is DishListController dishListController)
                    {
                        // WPF runs this callback after storing the value, so OrderStatus below
                        // already returns the new status. Statuses other than New, Pending and
                        // Overdue leave the colours unchanged but still switch to the bordered
                        // arrows. The callback does not fire while the default New is in effect,
                        // so an unchanged control keeps its initial Background and Foreground.
                        var deliveryOrderStatus = (DeliveryOrderStatus)args.NewValue;
                        if (deliveryOrderStatus == DeliveryOrderStatus.New)
                        {
                            // TryFindResource returns null when the key is not found, and the
                            // as-cast then yields null, clearing the brush instead of throwing.
                            dishListController.Background = dishListController.TryFindResource("WhiteColorBrush") as Brush;
                            dishListController.Foreground = dishListController.TryFindResource("BlackColorBrush") as Brush;
                        }
                        if (deliveryOrderStatus == DeliveryOrderStatus.Pending)
                        {
                            dishListController.Background = dishListController.TryFindResource("OrangeColorBrush") as Brush;
                            dishListController.Foreground = dishListController.TryFindResource("WhiteColorBrush") as Brush;
                        }
                        if (deliveryOrderStatus == DeliveryOrderStatus.Overdue)
                        {
                            dishListController.Background = dishListController.TryFindResource("RedColorBrush") as Brush;
                            dishListController.Foreground = dishListController.TryFindResource("WhiteColorBrush") as Brush; 
                        }
                        dishListController.ArrowDownPath = dishListController.OrderStatus == DeliveryOrderStatus.New ? 
                            Path.Combine(IconsPath, "ArrowDownWithoutBorder.svg") : Path.Combine(IconsPath, "ArrowDownWithinBorder.svg"); 
                        dishListController.ArrowUpPath = dishListController.OrderStatus == DeliveryOrderStatus.New ? 
                            Path.Combine(IconsPath, "ArrowUpWithoutBorder.svg") : Path.Combine(IconsPath, "ArrowUpWithinBorder.svg"); 
                    }
                }));

        /// <summary>
        /// Adds one row height for each dish whose Modifications is null or empty and two row
        /// heights for each other dish, then the fixed 4. An empty sequence gives 4. With rows of
        /// 10, the dishes plain, modified, plain give 10+20+10+4 = 44.
        /// </summary>
        private static double GetHeight(System.Collections.Generic.IEnumerable<OrderDishDto> visibleElements, double heightRow)
        {
            var height = 0.0;
            foreach (var element in visibleElements)
            {
                if (string.IsNullOrEmpty(element.Modifications))
                    height += heightRow;
                else
                    height += heightRow * 2;
            }
            // 2 * Margin 2 * Padding
            return height + 4;
        }

        public string ArrowDownPath
        {
            get => (string)this.GetValue(ArrowDownPathProperty);
            set => this.SetValue(ArrowDownPathProperty, value);
        }

        public string ArrowUpPath
        {
            get => (string)this.GetValue(ArrowUpPathProperty);
            set => this.SetValue(ArrowUpPathProperty, value);
        }

        public string TextElementCollapseButton
        {
            get => (string)this.GetValue(TextElementCollapseButtonProperty);
            set => this.SetValue(TextElementCollapseButtonProperty, value);
        }

        public ObservableCollection<OrderDishDto> DishList
        {
            get => (ObservableCollection<OrderDishDto>)GetValue(DishListProperty);
            set => SetValue(DishListProperty, value);
        }

        public double HeightElement
        {
            get => (double)GetValue(HeightElementProperty);
            set => SetValue(HeightElementProperty, value);
        }

        public int CountVisibilityElements
        {
            get => (int)GetValue(CountVisibilityElementsProperty);
            set => SetValue(CountVisibilityElementsProperty, value);
        }

        public double ActualHeightList
        {
            get => (double)GetValue(ActualHeightListProperty);
            set => SetValue(ActualHeightListProperty, value);
        }

        public double MaxHeightList
        {
            get => (double)GetValue(MaxHeightListProperty);
            set => SetValue(MaxHeightListProperty, value);
        }

        public int CountHideElements
        {
            get => (int)GetValue(CountHideElementsProperty);
            set => SetValue(CountHideElementsProperty, value);
        }

        public DeliveryOrderStatus OrderStatus
        {
            get => (DeliveryOrderStatus)GetValue(OrderStatusProperty);
            set => SetValue(OrderStatusProperty, value);
        }

        public DishListController()
        {
            InitializeComponent();

            // The clicks only swap which flip button is visible, so exactly one of them shows
            // after either click. The computed heights are not touched here.
            this.ButtonFlipDown.Click += (sender, args) =>
            {
                this.ButtonFlipUp.Visibility = Visibility.Visible;
                this.ButtonFlipDown.Visibility = Visibility.Collapsed;
            };

            this.ButtonFlipUp.Click += (sender, args) =>
            {
                this.ButtonFlipUp.Visibility = Visibility.Collapsed;
                this.ButtonFlipDown.Visibility = Visibility.Visible;
            };
        }
    }
}
