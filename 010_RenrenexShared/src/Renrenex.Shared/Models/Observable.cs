/*
 * Stores property values in a dictionary so subclasses can build properties on GetProperty and
 * SetProperty, with PropertyChanged raised only when the Equal extension sees a real change. An
 * unset property falls back to a class-level ObservableDefaultAttribute. After EnableAutoUpdate,
 * changes to properties marked with AutoUpdateAttribute go through a one-shot timer that raises
 * UpdatePending once per burst. Instance equality compares a hash of all stored values.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations.Schema;
using System;
using System.Collections.Generic;
using System.Reflection;


namespace Renrenex.Shared
{
    /// <summary>
    /// GetProperty reads this only from the instance's class, inherited ones included, and returns
    /// its single Default for every property that has no stored value.
    /// </summary>
    public class ObservableDefaultAttribute : Attribute
    {
        //*******************************************************
        // Constructor
        //*******************************************************
        public ObservableDefaultAttribute(object defaultValue)
        {
            Default = defaultValue;
        }

        public object Default { get; set; }
    }
    public abstract class Observable : IObservable, INotifyPropertyChanged
    {
        //*******************************************************
        // Global Members
        //*******************************************************  
        private bool m_CheckedDefaultValue = false;
        private ObservableDefaultAttribute m_DefaultValue = null;
        /// <summary>
        /// Keyed by the hash of the lowercased property name, so names that differ only in case
        /// share a slot.
        /// </summary>
        internal Dictionary<int, object> m_PropertyValues = new Dictionary<int, object>();

        //*******************************************************
        // Larger Scope
        //*******************************************************
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler UpdatePending;

        /// <summary>
        /// While true, suppresses both PropertyChanged and the auto-update timer; it is kept out of
        /// JSON and the database mapping.
        /// </summary>
        [JsonIgnore]
        [NotMapped]
        public bool PreventOnPropertyChanged;

        private bool m_MonitorAutoUpdate = false;
        private System.Threading.Timer m_UpdateRcptTimer = null;
        /// <summary>
        /// The running flag marks an armed or executing timer callback; the pending flag records a
        /// change that arrived meanwhile, so the callback schedules one more round.
        /// </summary>
        private bool m_UpdateTimerRunning = false;
        private bool m_UpdatePending = false;

        //*******************************************************
        // Functions
        //*******************************************************
        public Observable()
        {
        }

        /// <summary>
        /// The first set of a property always counts as a change, and later sets compare with
        /// Equal, so setting 5 twice returns true, then false. fireEventEvenOnNoChange stores the
        /// value and raises the event anyway, but the return value still reports only a real
        /// change.
        /// </summary>
        protected bool SetProperty(object value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null, bool raisePropertyChanged = true, bool fireEventEvenOnNoChange = false)
        {
            object l_OriginalValue = null;

            bool l_Changed = false;

            // All SetProperty references are always lower case, so hash to a lower case
            int hash = propertyName.ToLower().GetHashCode();

            lock (m_PropertyValues)
            {
                if (!m_PropertyValues.TryGetValue(hash, out l_OriginalValue))
                {
                    l_Changed = true;
                    lock (m_PropertyValues)
                        m_PropertyValues[hash] = value;
                }
                else
                {
                    l_Changed = !l_OriginalValue.Equal(value);
                }
            }

            if (l_Changed || fireEventEvenOnNoChange)
            {
                lock (m_PropertyValues)
                    m_PropertyValues[hash] = value;
                if (raisePropertyChanged == true)
                {
                    OnPropertyChanged(propertyName);
                }
            }

            return l_Changed;
        }

        /// <summary>
        /// A stored or default value that doesn't cast to T, such as a boxed int read as long,
        /// gives default(T). The class attribute is looked up once per instance and cached.
        /// </summary>
        protected T GetProperty<T>([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            object returnValue = null;
            int hash = propertyName.ToLower().GetHashCode();

            try
            {
                lock (m_PropertyValues)
                {
                    if (m_PropertyValues.TryGetValue(hash, out returnValue))
                    {
                        return (T)returnValue;
                    }
                    else
                    {
                        if (m_CheckedDefaultValue == false)
                        {
                            m_CheckedDefaultValue = true;
                            m_DefaultValue = this.GetType().GetCustomAttributes(typeof(ObservableDefaultAttribute), true).FirstOrDefault() as ObservableDefaultAttribute;
                        }

                        if (m_DefaultValue == null)
                        {
                            return default(T);
                        }
                        else
                        {
                            try
                            {
                                return (T)m_DefaultValue.Default;
                            }
                            catch
                            {
                                return default(T);
                            }
                        }
                    }
                }
            }

            catch
            {
                return default(T);
            }
        }

        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (PreventOnPropertyChanged)
            {
                return;
            }
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

            if (m_MonitorAutoUpdate == false)
            {
                return;
            }

            var l_PropertyInfo = GetType().GetProperty(propertyName);

            if (l_PropertyInfo != null)
            {
                var l_AutoUpdate = l_PropertyInfo.GetCustomAttribute(typeof(AutoUpdateAttribute)) as AutoUpdateAttribute;
                if (l_AutoUpdate != null)
                {
                    // The first change arms the timer for 100 ms, and later changes only set the
                    // pending flag, so five quick changes produce one callback.
                    if (m_UpdateTimerRunning == true)
                    {
                        m_UpdatePending = true;
                    }
                    else
                    {
                        m_UpdateTimerRunning = true;
                        m_UpdateRcptTimer.Change(100, -1);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces every stored value with the given entries, whose keys must come from the same
        /// lowercased-name hashing that SetProperty uses.
        /// </summary>
        internal void SetDictionary(Dictionary<int, object> dictionary)
        {
            m_PropertyValues.Clear();

            foreach (var l_KeyValue in dictionary)
                m_PropertyValues.Add(l_KeyValue.Key, l_KeyValue.Value);
        }

        /// <summary>
        /// True only when equalTo is an Observable whose hash of stored values matches this one's;
        /// property names are not compared.
        /// </summary>
        public bool Equals(IObservable equalTo)
        {
            if (equalTo == null)
            {
                return false;
            }
            else
            {
                return (equalTo as Observable)?.Equals(GetPropertiesHashCode()) == true;
            }
        }

        private bool Equals(int hashcode)
        {
            return hashcode == GetPropertiesHashCode();
        }

        /// <summary>
        /// Combines each stored value's hash in the dictionary's enumeration order; nulls add a
        /// fixed hash and keys are left out.
        /// </summary>
        public int GetPropertiesHashCode()
        {
            var hashValue = new HashCode();
            foreach (var value in m_PropertyValues)
            {
                hashValue.Add(value.Value?.GetHashCode());
            }

            return hashValue.ToHashCode();
        }

        public void EnableAutoUpdate()
        {
            m_MonitorAutoUpdate = true;
            // The timer starts disarmed (due time -1). Its callback clears the pending flag before
            // raising UpdatePending, so a change made during a handler re-arms the timer after 50
            // ms; otherwise the running flag is cleared.
            m_UpdateRcptTimer = new System.Threading.Timer((object a) => 
            {
                m_UpdatePending = false;
                UpdatePending?.Invoke(this, null);
                if (m_UpdatePending == true)
                {
                    m_UpdateRcptTimer?.Change(50, -1);
                }
                else
                {
                    m_UpdateTimerRunning = false;
                }
            }, null, -1, -1);
        }

        /// <summary>
        /// Call only after EnableAutoUpdate, since the timer is disposed without a null check;
        /// clearing both flags lets a later EnableAutoUpdate start idle.
        /// </summary>
        public void DisableAutoUpdate()
        {
            m_MonitorAutoUpdate = false;
            m_UpdateRcptTimer.Dispose();
            m_UpdateRcptTimer = null;
            m_UpdateTimerRunning = false;
            m_UpdatePending = false;
        }
    }
}
