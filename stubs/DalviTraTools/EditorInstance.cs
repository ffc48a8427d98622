// Stands in for the host editor: the shared attribute-panel view model and its events.
using System.Collections.Generic;
using GalaSoft.MvvmLight;

namespace DalviTra
{
    public enum PrepareEvents
    {
        TransformUpdate
    }

    public class EditorInstance<T> : ViewModelBase where T : EditorInstance<T>, new()
    {
        public static T instance;

        public static T Instance
        {
            get { return instance ?? (instance = new T()); }
        }

        /// <summary>Each of these host events makes the panel raise its properties again.</summary>
        public void Register(List<object> events)
        {
            foreach (var e in events)
            {
                MessengerHelper.Register(this, e, msg => RaiseProperty());
            }
        }

        /// <summary>The host keeps the page for its attribute panel; this stand-in has no panel.</summary>
        public void RegisterPage(object page)
        {
        }

        public virtual void RaiseProperty()
        {
        }

        public virtual void Show()
        {
        }
    }
}
