// Stand-in for the Telerik calendar (not served). With no native control behind it, the host or a
// test plays the native side through SendNativeControlLoaded and SendAppointmentTapped.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    public class RadCalendar : View
    {
        public static readonly BindableProperty DisplayDateProperty =
            BindableProperty.Create(nameof(DisplayDate), typeof(DateTime), typeof(RadCalendar), DateTime.Today);

        public static readonly BindableProperty SelectedDateProperty =
            BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(RadCalendar), null, BindingMode.TwoWay);

        public static readonly BindableProperty AppointmentsSourceProperty =
            BindableProperty.Create(nameof(AppointmentsSource), typeof(IEnumerable<IAppointment>), typeof(RadCalendar), null);

        public DateTime DisplayDate
        {
            get => (DateTime)GetValue(DisplayDateProperty);
            set => SetValue(DisplayDateProperty, value);
        }

        public DateTime? SelectedDate
        {
            get => (DateTime?)GetValue(SelectedDateProperty);
            set => SetValue(SelectedDateProperty, value);
        }

        public IEnumerable<IAppointment> AppointmentsSource
        {
            get => (IEnumerable<IAppointment>)GetValue(AppointmentsSourceProperty);
            set => SetValue(AppointmentsSourceProperty, value);
        }

        public CalendarViewMode ViewMode { get; private set; }

        public CalendarCellStyle TodayCellStyle { get; set; }

        public event EventHandler NativeControlLoaded;

        public event EventHandler<AppointmentTappedEventArgs> AppointmentTapped;

        /// <summary>
        /// The view mode can change only once the native control is loaded.
        /// </summary>
        public bool TrySetViewMode(CalendarViewMode viewMode)
        {
            if (!IsNativeControlLoaded)
                return false;
            ViewMode = viewMode;
            return true;
        }

        public bool IsNativeControlLoaded { get; private set; }

        /// <summary>
        /// The native control has been created and laid out.
        /// </summary>
        public void SendNativeControlLoaded()
        {
            IsNativeControlLoaded = true;
            NativeControlLoaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A finger tapped one of the shown appointments; one the calendar does not hold is not
        /// reported.
        /// </summary>
        public void SendAppointmentTapped(IAppointment appointment)
        {
            if (AppointmentsSource != null && AppointmentsSource.Contains(appointment))
                AppointmentTapped?.Invoke(this, new AppointmentTappedEventArgs(appointment));
        }
    }
}
