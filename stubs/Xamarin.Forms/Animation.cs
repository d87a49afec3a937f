// Stand-in for Xamarin.Forms (no registry here serves it): animations, which jump to their end values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public interface IAnimatable
    {
        void BatchBegin();
        void BatchCommit();
    }

    public class Easing
    {
        readonly Func<double, double> _easingFunc;
        public Easing(Func<double, double> easingFunc) { _easingFunc = easingFunc; }
        public double Ease(double v) => _easingFunc(v);
        public static implicit operator Easing(Func<double, double> func) => new Easing(func);

        public static readonly Easing Linear = new Easing(x => x);
    }

    /// <summary>An animation and its children. Commit runs every callback with its end value and then calls finished
    /// (on the main loop a turn later when committed there, else at once); nothing is drawn in between.</summary>
    public class Animation : IEnumerable
    {
        readonly Action<double> _step;
        readonly double _start, _end;
        readonly Action _finished;
        readonly List<Animation> _children = new List<Animation>();

        public Animation() { }

        public Animation(Action<double> callback, double start = 0.0, double end = 1.0, Easing easing = null, Action finished = null)
        {
            _step = callback; _start = start; _end = end; _finished = finished;
        }

        public void Add(double beginAt, double finishAt, Animation animation) => _children.Add(animation);

        public IEnumerator GetEnumerator() => _children.GetEnumerator();

        void RunToEnd()
        {
            _step?.Invoke(_end);
            foreach (var child in _children) child.RunToEnd();
            _finished?.Invoke();
        }

        public void Commit(IAnimatable owner, string name, uint rate = 16, uint length = 250, Easing easing = null, Action<double, bool> finished = null, Func<bool> repeat = null)
        {
            Action run = () => { RunToEnd(); finished?.Invoke(_end, false); };
            if (MainLoop.IsMainThread) MainLoop.Post(run); else run();
        }
    }

    /// <summary>The view animations: each sets its end value at once and completes (false = not cancelled).</summary>
    public static class ViewExtensions
    {
        static readonly Task<bool> Done = Task.FromResult(false);

        public static Task<bool> TranslateTo(this VisualElement view, double x, double y, uint length = 250, Easing easing = null)
        {
            view.TranslationX = x;
            view.TranslationY = y;
            return Done;
        }

        public static Task<bool> FadeTo(this VisualElement view, double opacity, uint length = 250, Easing easing = null)
        {
            view.Opacity = opacity;
            return Done;
        }

        public static Task<bool> ScaleTo(this VisualElement view, double scale, uint length = 250, Easing easing = null)
        {
            view.Scale = scale;
            return Done;
        }


    }
}
