// Stand-in for Unity's platform bridges: the analytics backend (UnityEngine.Analytics, printing and
// keeping each event), Social with its active platform (UnityEngine.SocialPlatforms) and the Java
// bridge (AndroidJavaClass / AndroidJavaObject), which dispatches by Java class and method name to
// the C# stand-in of that Java class.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok = 0
    }

    public static class Analytics
    {
        /// <summary>Every event received, in order, with its values.</summary>
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> Events = new List<KeyValuePair<string, IDictionary<string, object>>>();

        static Analytics()
        {
            StandIn.Host.ServiceReset += () => Events.Clear();
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Dictionary<string, object> values = eventData != null ? new Dictionary<string, object>(eventData) : new Dictionary<string, object>();
            Events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, values));
            Debug.Log("[analytics] " + customEventName + " " + string.Join(", ", values.Select(p => p.Key + "=" + p.Value)));
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowLeaderboardUI();
    }
}

namespace UnityEngine
{
    public static class Social
    {
        /// <summary>Without a platform activated, sign-in fails on the next frame and nothing is reported.</summary>
        private class NoPlatform : ISocialPlatform, ILocalUser
        {
            public ILocalUser localUser => this;
            public void Authenticate(Action<bool> callback) => StandIn.Host.Later(() => callback(false));
            public void ReportScore(long score, string board, Action<bool> callback) => StandIn.Host.Later(() => callback(false));
            public void ShowLeaderboardUI()
            {
            }
        }

        public static ISocialPlatform Active = new NoPlatform();

        static Social()
        {
            StandIn.Host.ServiceReset += () => Active = new NoPlatform();
        }

        public static ILocalUser localUser => Active.localUser;

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }
    }

    /// <summary>A Java object: here the C# stand-in object of the same Java class.</summary>
    public class AndroidJavaObject
    {
        internal readonly object m_Target;
        internal readonly Type m_Type;

        internal AndroidJavaObject(object target, Type type)
        {
            m_Target = target;
            m_Type = type;
        }

        protected static Type FindJavaClass(string className)
        {
            Type type = typeof(AndroidJavaObject).Assembly.GetType(className);
            if (type == null)
            {
                // Unity throws AndroidJavaException for Java errors; this stub throws a plain
                // System.Exception with the Java error text.
                throw new Exception("java.lang.ClassNotFoundException: " + className);
            }
            return type;
        }

        private object Invoke(object target, string methodName, object[] args)
        {
            // Unity's Java bridge picks the Java method by argument types. Here the first public
            // method with that name and argument count wins, so of two overloads with the same
            // count only the first one found is ever called.
            MethodInfo method = m_Type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            if (method == null)
            {
                throw new Exception("java.lang.NoSuchMethodError: " + m_Type.FullName + "." + methodName);
            }
            ParameterInfo[] parameters = method.GetParameters();
            object[] converted = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                converted[i] = args[i] == null ? null : Convert.ChangeType(args[i], parameters[i].ParameterType);
            }
            try
            {
                return method.Invoke(target, converted);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        private T Wrap<T>(object result)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return result == null ? default(T) : (T)(object)new AndroidJavaObject(result, result.GetType());
            }
            return (T)result;
        }

        public void Call(string methodName, params object[] args)
        {
            Invoke(m_Target, methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Wrap<T>(Invoke(m_Target, methodName, args));
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Invoke(null, methodName, args);
        }

        public T GetStatic<T>(string fieldName)
        {
            PropertyInfo property = m_Type.GetProperty(fieldName, BindingFlags.Public | BindingFlags.Static);
            // A name with neither a static property nor a static field throws
            // NullReferenceException here, not Unity's AndroidJavaException.
            object value = property != null ? property.GetValue(null) : m_Type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static).GetValue(null);
            return Wrap<T>(value);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(null, FindJavaClass(className))
        {
        }
    }
}
