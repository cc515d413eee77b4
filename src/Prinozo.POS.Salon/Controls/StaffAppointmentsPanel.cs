/*
 * Renders staff appointment entries over a timeline by instantiating a DataTemplate for each entry
 * and offsetting it vertically inside this grid's single cell. The bound Appointments list may be
 * any IList. It is watched for changes only when it also implements INotifyCollectionChanged, and
 * each change schedules a full rebuild on the main thread. The template must be found in this
 * panel's own Resources under "AppointmentTemplate"; without it the panel stays empty. Taps
 * surface through AppointmentTapped unless the template already supplies a tap gesture.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Prinozo.POS.Salon.Models;
using Microsoft.Maui;

namespace Prinozo.POS.Salon.Controls
{
    public class StaffAppointmentsPanel : Grid
    {
        public static readonly BindableProperty AppointmentsProperty =
            BindableProperty.Create(
                nameof(Appointments),
                typeof(IList<StaffAppointmentLayout>),
                typeof(StaffAppointmentsPanel),
                null,
                propertyChanged: OnAppointmentsChanged);

        public IList<StaffAppointmentLayout> Appointments
        {
            get => (IList<StaffAppointmentLayout>)GetValue(AppointmentsProperty);
            set => SetValue(AppointmentsProperty, value);
        }

        public event EventHandler<object> AppointmentTapped;

        public StaffAppointmentsPanel()
        {
            BackgroundColor = Colors.Transparent;
        }

        private static void OnAppointmentsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var panel = (StaffAppointmentsPanel)bindable;
            
            // The new list is rendered before the subscriptions move, so the panel reflects it
            // even if it raises no change events.
            panel.RenderAppointments();

            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= panel.OnAppointmentsCollectionChanged;
            }

            if (newValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += panel.OnAppointmentsCollectionChanged;
            }
        }

        private void OnAppointmentsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Collection changes may be raised off the UI thread, so the rebuild is queued on the
            // main thread, where Children may be modified.
            MainThread.BeginInvokeOnMainThread(RenderAppointments);
        }

        private void RenderAppointments()
        {
            Children.Clear();

            if (Appointments == null || Appointments.Count == 0)
            {
                return;
            }

            // Only this panel's own resource dictionary is looked up, so a template defined only
            // higher up the tree is not found.
            if (Resources.TryGetValue("AppointmentTemplate", out var templateObj))
            {
                if (templateObj is DataTemplate template)
                {
                    foreach (var appointmentLayout in Appointments)
                    {
                        if (template.CreateContent() is View viewInstance)
                        {
                            // Binding each instance to its layout entry lets the template's
                            // bindings read that entry's properties.
                            viewInstance.BindingContext = appointmentLayout;

                            var yPosition = appointmentLayout.TopPosition;
                            var xPosition = 3.0;

                            Grid.SetRow(viewInstance, 0);
                            Grid.SetColumn(viewInstance, 0);

                            // TopPosition is used as a precomputed y offset. Horizontally each
                            // view is inset by 3 pixels on both sides and spans the full width.
                            viewInstance.Margin = new Thickness(xPosition, yPosition, 3, 0);
                            viewInstance.VerticalOptions = LayoutOptions.Start;

                            bool gestureFound = false;
                            foreach (var gesture in viewInstance.GestureRecognizers)
                            {
                                if (gesture is TapGestureRecognizer)
                                {
                                    gestureFound = true;
                                    break;
                                }
                            }

                            // When the template already has a tap gesture, that gesture handles
                            // taps and this panel raises no AppointmentTapped for the view.
                            if (!gestureFound)
                            {
                                var tapGesture = new TapGestureRecognizer();
                                tapGesture.Tapped += (s, e) =>
                                {
                                    AppointmentTapped?.Invoke(this, appointmentLayout.Appointment);
                                };
                                viewInstance.GestureRecognizers.Add(tapGesture);
                            }

                            Children.Add(viewInstance);
                        }
                    }
                }
            }
        }
    }
}
