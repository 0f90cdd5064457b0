/*
 * Wraps one value of type T for UI binding, raising PropertyChanged and then calling an optional
 * callback each time Value is assigned. The first value supplied, through a value-taking
 * constructor or the first Value assignment, becomes a baseline that IsDirty compares against.
 * ResetDirtyFlag moves that baseline to the current value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Caliburn.Micro
{
    public class UIObservable<T> : INotifyPropertyChanged, IEquatable<UIObservable<T>>
    {
        T m_Value;
        /// <summary>
        /// Baseline for IsDirty, written by Initialize and afterwards only by ResetDirtyFlag.
        /// </summary>
        T m_OriginalValue;
        /// <summary>
        /// Stays false after the parameterless and action-only constructors, so the first Value
        /// assignment becomes the baseline.
        /// </summary>
        bool m_Initialized;

        public int MaximumLength { get; private set; }
        public string ElementName { get; set; }

        /// <summary>
        /// Starting with an empty delegate lets the setter raise the event without a null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        public bool Equals(UIObservable<T> other)
        {
            return false;
        }

        public Action<T> ChangeAction { get; set; }

        public UIObservable()
        {
            MaximumLength = 0;
        }

        public UIObservable(T value, Action<T> changeAction, int maximumLength = 0)
        {
            ChangeAction = changeAction;
            m_Value = value;
            Initialize(value);
            MaximumLength = maximumLength;
        }

        public UIObservable(Action<T> action, int maximumLength = 0)
        {
            ChangeAction = action;
            MaximumLength = maximumLength;
        }


        public UIObservable(T value, int maximumLength = 0)
        {
            m_Value = value;
            Initialize(value);
            MaximumLength = maximumLength;
        }

        public T Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                // The field is stored before notifying, so handlers that read Value see the new
                // value.
                m_Value = value;
                if (!m_Initialized)
                {
                    Initialize(value);
                }
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(Value)));
                ChangeAction?.Invoke(value);
            }
        }

        private void Initialize(T originalValue)
        {
            m_OriginalValue = originalValue;
            m_Initialized = true;
        }

        public void Cleanup()
        {
            // Replaces the invocation list with an empty delegate, dropping every subscriber while
            // keeping the setter's unchecked raise valid.
            PropertyChanged = delegate { };
        }

        public static implicit operator T(UIObservable<T> val)
        {
            return val.m_Value;
        }

        public bool IsDirty
        {
            get
            {
                // Example: with baseline 5, setting Value to 7 gives true, and after
                // ResetDirtyFlag both are 7 so it gives false.
                if (m_Value != null)
                    return !m_Value.Equals(m_OriginalValue);

                // The current value is null here, so the wrapper is dirty only when the baseline
                // is non-null.
                return m_OriginalValue != null;
            }
        }

        public void ResetDirtyFlag()
        {
            m_OriginalValue = m_Value;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires an exact runtime type match, so an instance of a derived type never equals
            // a base instance.
            if (obj.GetType() != GetType()) return false;
            return Equals((UIObservable<T>)obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static bool operator ==(UIObservable<T> left, UIObservable<T> right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(UIObservable<T> left, UIObservable<T> right)
        {
            return !Equals(left, right);
        }

        private static readonly IEqualityComparer<UIObservable<T>> UIObservableComparerInstance = new UIObservableEqualityComparer();
        public static IEqualityComparer<UIObservable<T>> UIObservableComparer => UIObservableComparerInstance;

        private sealed class UIObservableEqualityComparer : IEqualityComparer<UIObservable<T>>
        {
            public bool Equals(UIObservable<T> x, UIObservable<T> y)
            {
                return false;
            }

            public int GetHashCode(UIObservable<T> obj)
            {
                return 0;
            }
        }
    }
}
