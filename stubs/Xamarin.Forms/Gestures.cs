// Stand-in for Xamarin.Forms (no registry here serves it): tap and pan gesture recognizers, fired by the device's hooks.
using System;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class GestureRecognizer : Element, IGestureRecognizer { }

    public class TappedEventArgs : EventArgs
    {
        public TappedEventArgs(object parameter) { Parameter = parameter; }
        public object Parameter { get; }
    }

    public sealed class TapGestureRecognizer : GestureRecognizer
    {
        public ICommand Command { get; set; }
        public event EventHandler Tapped;

        /// <summary>Hook for the device: a tap on the view that holds this recognizer (ignored while the view is disabled). Runs Command, then Tapped.</summary>
        public void SendTapped(View sender)
        {
            if (sender != null && !sender.IsEnabled) return;
            // Command and Tapped always get a null parameter here; Xamarin.Forms passes the
            // recognizer's CommandParameter, a property this stub does not have.
            if (Command != null && Command.CanExecute(null)) Command.Execute(null);
            Tapped?.Invoke(sender, new TappedEventArgs(null));
        }
    }

    public enum GestureStatus { Started, Running, Completed, Canceled }

    public class PanUpdatedEventArgs : EventArgs
    {
        public PanUpdatedEventArgs(GestureStatus type, int gestureId, double totalx, double totaly) { StatusType = type; GestureId = gestureId; TotalX = totalx; TotalY = totaly; }
        public PanUpdatedEventArgs(GestureStatus type, int gestureId) : this(type, gestureId, 0, 0) { }
        public GestureStatus StatusType { get; }
        public int GestureId { get; }
        public double TotalX { get; }
        public double TotalY { get; }
    }

    public class PanGestureRecognizer : GestureRecognizer
    {
        static int _lastId;
        public event EventHandler<PanUpdatedEventArgs> PanUpdated;

        /// <summary>Hook for the device: one drag of the view by (totalX, totalY): Started, Running and Completed with that total.</summary>
        public void SendPan(View sender, double totalX, double totalY)
        {
            if (sender != null && !sender.IsEnabled) return;
            var id = ++_lastId;
            PanUpdated?.Invoke(sender, new PanUpdatedEventArgs(GestureStatus.Started, id));
            PanUpdated?.Invoke(sender, new PanUpdatedEventArgs(GestureStatus.Running, id, totalX, totalY));
            PanUpdated?.Invoke(sender, new PanUpdatedEventArgs(GestureStatus.Completed, id, totalX, totalY));
        }
    }
}
