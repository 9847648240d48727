namespace Mir4Launcher
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using System.Windows.Controls.Primitives;
    using System;
    using System.Windows.Documents;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;

    public partial class MMImageSlider : UserControl, INotifyPropertyChanged
    {
        #region Global Members

        #region Members
        public event PropertyChangedEventHandler PropertyChanged;

        #region Code Behind Data

        /// <summary>
        /// The three images shown by the slider. All stay null until ItemsSource holds at least one
        /// BitmapImage.
        /// </summary>
        BitmapImage _CurrentItem = null;
        BitmapImage _PrevItem = null;
        BitmapImage _NextItem = null;

        #endregion

        #region Controller Data

        private DoubleAnimation _Animation;
        /// <summary>
        /// True while a slide animation runs; false again when that animation completes.
        /// </summary>
        private bool _IsAnimating = false;
        /// <summary>
        /// Where the strip stops, in slider widths: 1 (Canvas.Left -ActualWidth) is the resting
        /// place that shows CurrentItem, 0 shows PrevItem and 2 NextItem. slideMove sets it and
        /// animationUpdate reads it to pick which way the current image changes.
        /// </summary>
        private double _CurrentPosition = 1;
        /// <summary>
        /// Sign of the move in progress, or 0 when none runs. While animating, a second move with
        /// the same sign is ignored.
        /// </summary>
        private double _CurrentMove = 0;

        private DispatcherTimer _SlideShowTimer = new DispatcherTimer();

        private bool _btnVisibleArrow = false;

        #endregion

        #endregion
        #endregion

        #region Constructor

        public MMImageSlider()
        {
            InitializeComponent();
            // XAML attribute values on this control are applied after the constructor, so the
            // timer interval and the animation duration use the SlideInterval and TransitionSpeed
            // defaults.
            Executing();
            AnimationInitialize();
        }

        #endregion

        #region Getter / Setter

        #region Code Handling

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region ItemsSource

        /// <summary>
        /// Lista de imagenes.
        /// </summary>
        /// <returns>IEnumerable</returns>
        [Bindable(true)]
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register
        (
            "ItemsSource", typeof(IEnumerable), typeof(MMImageSlider),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnItemsSourceChanged))
        );
        /// <summary>
        /// Recupera la lista de las imagenes.
        /// </summary>
        /// <returns>List<BitmapImage></returns>
        public IEnumerable ItemsSource
        {
            get => (IEnumerable)base.GetValue(MMImageSlider.ItemsSourceProperty);
            set => base.SetValue(MMImageSlider.ItemsSourceProperty, value);
        }

        #endregion

        #region Items

        /// <summary>
        /// Items de la lista de imagenes.
        /// </summary>
        /// <returns></returns>
        public IEnumerable Items
        {
            get => ItemsSource;
        }

        /// <summary>
        /// Evento llamado cuando la lista de imagenes manipula su estado.
        /// </summary>
        /// <param name="sender">Objecto.</param>
        /// <param name="e">CollectionChangedEventArgs.</param>
        private void OnItemSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Raise Items first so bindings see the new list, then recompute the current and
            // neighbouring images.
            this.OnPropertyChanged("Items");
            slideMove(0);
            UpdateLoad();
        }

        /// <summary>
        /// Follows the new list's changes instead of the old one's.
        /// </summary>
        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var slider = (MMImageSlider)d;
            if (e.OldValue is INotifyCollectionChanged oldList)
                oldList.CollectionChanged -= slider.OnItemSource_CollectionChanged;
            if (e.NewValue is INotifyCollectionChanged newList)
                newList.CollectionChanged += slider.OnItemSource_CollectionChanged;
            slider.UpdateLoad();
        }

        #endregion

        #region Current Items

        /// <summary>
        /// Current item visible.
        /// </summary>
        /// <returns></returns>
        public BitmapImage CurrentItem
        {
            get
            {
                return this._CurrentItem;
            }

            set
            {
                // UpdateLoad runs only on a real change, but PropertyChanged is raised on every
                // set, even with the same image.
                if (this._CurrentItem != value)
                {
                    this._CurrentItem = value;

                    this.UpdateLoad();
                }

                this.OnPropertyChanged("CurrentItem");
            }
        }

        #endregion

        #region PrevItem

        /// <summary>
        /// Elemento previo actual.
        /// </summary>
        /// <returns></returns>
        public BitmapImage PrevItem
        {
            get
            {
                return this._PrevItem;
            }

            set
            {
                if (this._PrevItem != value)
                {
                    this._PrevItem = value;
                }

                this.OnPropertyChanged("PrevItem");
            }
        }

        #endregion

        #region NextItem

        /// <summary>
        /// Elemento siguiente actual.
        /// </summary>
        /// <returns></returns>
        public BitmapImage NextItem
        {
            get
            {
                return this._NextItem;
            }

            set
            {
                if (this._NextItem != value)
                {
                    this._NextItem = value;
                }

                this.OnPropertyChanged("NextItem");
            }
        }

        #endregion

        /// <summary>
        /// Actualiza cuando se carga la lista.
        /// </summary>
        private void UpdateLoad()
        {
            //Guardamos la lista en una referencia.
            if (Items == null) return;

            // Cast throws InvalidCastException if any element is not a BitmapImage.
            List<BitmapImage> _ListCurrent = Items.Cast<BitmapImage>().ToList();
            if (_ListCurrent.Count() <= 0) return;

            int _ListCurrentIndex = _ListCurrent.IndexOf(CurrentItem);

            // If the current image is not in the list, fall back to the first one. That setter
            // calls UpdateLoad again, which then fills PrevItem and NextItem.
            if (_ListCurrentIndex < 0) { _ListCurrentIndex = 0; CurrentItem = _ListCurrent.ElementAt(_ListCurrentIndex); }
            else
            {
                int _prevIndex = _ListCurrentIndex - 1;
                // Neighbours wrap around. With 3 images and the current at index 0, previous is 2
                // and next is 1. With one image, both neighbours are the current image.
                if (_prevIndex < 0) { _prevIndex = _ListCurrent.Count() - 1; }
                PrevItem = _ListCurrent.ElementAt(_prevIndex);

                int _nextIndex = _ListCurrentIndex + 1;
                if (_nextIndex > (_ListCurrent.Count() - 1)) { _nextIndex = 0; }
                NextItem = _ListCurrent.ElementAt(_nextIndex);
            }
        }
        #endregion

        #region Timer

        /// <summary>
        /// Obtiene o establece el intérvalo de tiempo de la transición.
        /// </summary>
        public double SlideInterval
        {
            get { return (double)GetValue(SlideIntervalProperty); }
            set { SetValue(SlideIntervalProperty, value); }
        }

        /// <summary>
        /// Identifica la propiedad de la dependencia del intervalo de la animación.
        /// </summary>
        public static readonly DependencyProperty SlideIntervalProperty =
            DependencyProperty.Register("SlideInterval", typeof(double), typeof(MMImageSlider), new PropertyMetadata(15.160));

        #endregion

        #region Transition

        /// <summary>
        /// Obtiene o establece la velocidad de la transición.
        /// </summary>
        public double TransitionSpeed
        {
            get { return (double)GetValue(TransitionSpeedProperty); }
            set { SetValue(TransitionSpeedProperty, value); }
        }

        /// <summary>
        /// Identifica la propiedad de la dependencia de la velocidad de la animación.
        /// </summary>
        public static readonly DependencyProperty TransitionSpeedProperty =
            DependencyProperty.Register("TransitionSpeed", typeof(double), typeof(MMImageSlider), new PropertyMetadata(1.0));

        #endregion

        #endregion

        #region Initialize Component

        #region Execution

        private void Executing()
        {
            _SlideShowTimer = new DispatcherTimer();
            // The default of 15.160 s gives a 15160 ms tick.
            _SlideShowTimer.Interval = TimeSpan.FromMilliseconds(this.SlideInterval * 1000);
            _SlideShowTimer.Tick += OnTimerTick;
            _SlideShowTimer.Start();
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            // The tick moves the strip only while no slide runs.
            if (!_IsAnimating) slideMove(1);
        }

        #endregion

        #region Animation

        private void AnimationInitialize()
        {
            QuarticEase _propertyEasingFunction = new QuarticEase() { EasingMode = EasingMode.EaseOut };
            // From and To are placeholders that slideMove overwrites before every run. The default
            // TransitionSpeed of 1.0 gives a 1000 ms duration.
            _Animation = new DoubleAnimation
            (
                0,
                0,
                new Duration(TimeSpan.FromMilliseconds(this.TransitionSpeed * 1000))
            );
            // Caps the animation at 40 frames per second.
            Timeline.SetDesiredFrameRate(_Animation, 40);
        }

        private void OnGotoPreviosClicked(object sender, RoutedEventArgs e)
        {
            // Previous sends +1 and next sends -1. The sign is what blocks a repeated move in the
            // same direction.
            slideMove(1);
        }

        private void OnGotoNextClicked(object sender, RoutedEventArgs e)
        {
            slideMove(-1);
        }

        public bool BtnVisibleArrow
        {
            get { return this._btnVisibleArrow; }
            set
            {
                this._btnVisibleArrow = value;
                this.OnPropertyChanged("BtnVisibleArrow");
            }
        }

        // The arrows show while the mouse is over the slider.
        private void OnSliderMouseEnter(object sender, MouseEventArgs e)
        {
            BtnVisibleArrow = true;
        }

        private void OnSliderMouseLeave(object sender, MouseEventArgs e)
        {
            BtnVisibleArrow = false;
        }

        #endregion

        #region Slide

        private void slideMove(double _position)
        {
            var _from = -ActualWidth;
            var _speedRatio = 1.0;
            if (_IsAnimating)
            {
                // While animating, a move in the same direction is dropped. A move in the opposite
                // direction freezes the strip where it is and starts from there.
                if (_CurrentMove * _position > 0) return;
                if (_CurrentMove * _position < 0) _from = animationStop();
            }

            _CurrentMove = _position;
            // Previous (+1) stops at 0, next (-1) at 2, and 0 goes back to rest at 1.
            _CurrentPosition = 1 - _position;
            var _to = -ActualWidth * _CurrentPosition;

            var _distance = (_to - _from);
            // Speed is scaled by distance to keep a constant pace: with ActualWidth 800 and a 400
            // px travel the ratio is 2, so the 1000 ms animation plays in 500 ms. Zero distance
            // keeps ratio 1 and avoids dividing by zero.
            if (Math.Abs(_distance) > 0) _speedRatio = ActualWidth / Math.Abs(_distance);
            _Animation.From = _from;
            _Animation.To = _to;
            _Animation.SpeedRatio = _speedRatio;
            // The handler is subscribed once per run and removed by OnNextAnimationProgress or
            // animationStop. Removing it with a new delegate works because delegates compare by
            // target and method.
            _Animation.Completed += new EventHandler(OnNextAnimationCompleted);
            _IsAnimating = true;
            SlideCanvas.BeginAnimation(Canvas.LeftProperty, _Animation);
        }

        private double animationStop()
        {
            // Read the animated value before clearing the animation. After BeginAnimation(null)
            // the property falls back to its base value, so the value is written back to hold the
            // strip in place.
            var _left = (double)SlideCanvas.GetValue(Canvas.LeftProperty);
            SlideCanvas.BeginAnimation(Canvas.LeftProperty, null);
            SlideCanvas.SetValue(Canvas.LeftProperty, _left);
            _Animation.Completed -= new EventHandler(OnNextAnimationCompleted);
            return _left;
        }

        private void OnNextAnimationCompleted(object sender, EventArgs e) => OnNextAnimationProgress();
        private void OnNextAnimationProgress()
        {
            // Unsubscribe first so this handler runs once per animation.
            _Animation.Completed -= new EventHandler(OnNextAnimationCompleted);
            _IsAnimating = false;
            _CurrentMove = 0;
            // Change the current image before snapping back to rest, so the reset position already
            // shows the new image.
            animationUpdate();
            SlideCanvas.BeginAnimation(Canvas.LeftProperty, null);
            SlideCanvas.SetValue(Canvas.LeftProperty, -ActualWidth);
        }

        private void animationUpdate()
        {
            List<BitmapImage> _ListCurrent = Items.Cast<BitmapImage>().ToList();
            int _ListCurrentIndex = _ListCurrent.IndexOf(CurrentItem);
            // If the current image is not in the list, nothing changes and _CurrentPosition is not
            // reset.
            if (_ListCurrentIndex < 0) return;

            //Posicion siguiente.
            if (_CurrentPosition > 1)
            {
                // Above 1 steps forward and wraps to index 0; below 1 steps back and wraps to the
                // last index. 1 keeps the current image.
                int _nextIndex = _ListCurrentIndex + 1;
                if (_nextIndex > (_ListCurrent.Count() - 1)) { _nextIndex = 0; }
                CurrentItem = _ListCurrent[_nextIndex];
            }
            //Posicion anterios.
            else if (_CurrentPosition < 1)
            {
                int _PrevIndex = _ListCurrentIndex - 1;
                if (_PrevIndex < 0) { _PrevIndex = _ListCurrent.Count() - 1; }
                CurrentItem = _ListCurrent[_PrevIndex];
            }

            // Reset to rest so the next completion does not repeat this step.
            _CurrentPosition = 1;
        }

        #endregion
        #endregion
    }

    #region VisibleConvert

    public partial class ArrayToCountConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The number of items; null counts as none.
            return (value as IEnumerable)?.Cast<object>().Count() ?? 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only. UnsetValue tells the binding not to write anything back to the source.
            return DependencyProperty.UnsetValue;
        }
    }

    public class DoubleToMinusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Negates only when the target type is double; any other target gets the value
            // unchanged.
            if (targetType == typeof(double))
            {
                return -(double)value;
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }

    public class CurrentItemToVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] val, Type targetType, object param, System.Globalization.CultureInfo culture)
        {
            // Visible only for exactly two non-null images that are Equal. Anything else collapses
            // the element.
            if (val.Length == 2)
            {
                var _current = (BitmapImage)val[0]; var _check = (BitmapImage)val[1];
                if (_current != null && _check != null)
                {
                    if (_current.Equals(_check)) return Visibility.Visible;
                }
            }
            return Visibility.Collapsed;
        }

        public object[] ConvertBack(object val, Type[] targetTypes, object param, System.Globalization.CultureInfo culture)
        {
            return new object[0];
        }
    }

    #endregion
}
