/*
 * Message bus keyed first by owner (a shared Global object or a GameObject) and then by message
 * name, each pair holding listener records in subscription order. AddListener appends a record,
 * RemoveListener takes out the newest matching one, and Call walks a copy of the list made when
 * the call starts. Per-object tables are pruned once empty, while Global lists are kept even when
 * empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ObteRia
{
    public delegate void MsgDelegate0();
    public delegate void MsgDelegate1(object param);

    // Шина сообщений: подписчики на имя сообщения - глобально или на конкретном GameObject.
    // Call вызывает синхронно всех подписчиков, бывших на момент вызова;
    // подписчик, удаленный во время рассылки, уже не вызывается.
    public static class Msg
    {
        /// <summary>
        /// One record per subscription; the removed flag lets a Send already in progress skip a
        /// record that was taken out of the list, because its snapshot still holds it.
        /// </summary>
        private class Listener
        {
            public Delegate handler;
            public bool removed;
        }

        // ключ глобальных подписок; остальные ключи - GameObject-владельцы
        private static readonly object Global = new object();
        /// <summary>
        /// Owner, then message name, then listeners. Add does not check for duplicates, so a
        /// handler added twice runs twice per Call.
        /// </summary>
        private static readonly Dictionary<object, Dictionary<string, List<Listener>>> _tables =
            new Dictionary<object, Dictionary<string, List<Listener>>>();

        public static void AddListener(string msg, MsgDelegate0 handler) { Add(Global, msg, handler); }
        public static void AddListener(string msg, MsgDelegate1 handler) { Add(Global, msg, handler); }
        public static void AddListener(GameObject owner, string msg, MsgDelegate0 handler) { Add(owner, msg, handler); }
        public static void AddListener(GameObject owner, string msg, MsgDelegate1 handler) { Add(owner, msg, handler); }

        public static void RemoveListener(string msg, MsgDelegate0 handler) { Remove(Global, msg, handler); }
        public static void RemoveListener(string msg, MsgDelegate1 handler) { Remove(Global, msg, handler); }
        public static void RemoveListener(GameObject owner, string msg, MsgDelegate0 handler) { Remove(owner, msg, handler); }
        public static void RemoveListener(GameObject owner, string msg, MsgDelegate1 handler) { Remove(owner, msg, handler); }

        public static void Call(string msg) { Send(Global, msg, null); }
        public static void Call(string msg, object param) { Send(Global, msg, param); }
        public static void Call(GameObject owner, string msg) { Send(owner, msg, null); }
        public static void Call(GameObject owner, string msg, object param) { Send(owner, msg, param); }

        /// <summary>
        /// With create false, returns null when either the owner or the name is absent; with create
        /// true, builds the missing levels.
        /// </summary>
        private static List<Listener> GetList(object owner, string msg, bool create)
        {
            Dictionary<string, List<Listener>> table;
            if (!_tables.TryGetValue(owner, out table))
            {
                if (!create) return null;
                table = new Dictionary<string, List<Listener>>();
                _tables.Add(owner, table);
            }
            List<Listener> list;
            if (!table.TryGetValue(msg, out list) && create)
            {
                list = new List<Listener>();
                table.Add(msg, list);
            }
            return list;
        }

        /// <summary>
        /// A null owner, message or handler is ignored without error.
        /// </summary>
        private static void Add(object owner, string msg, Delegate handler)
        {
            if (owner == null || handler == null || msg == null) return;
            Listener l = new Listener();
            l.handler = handler;
            GetList(owner, msg, true).Add(l);
        }

        private static void Remove(object owner, string msg, Delegate handler)
        {
            if (owner == null || handler == null || msg == null) return;
            List<Listener> list = GetList(owner, msg, false);
            if (list == null) return;
            // Searches from the end, so the most recent duplicate goes first, and only one record
            // is removed per call.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                // Delegate equality compares target and method, so a fresh delegate made from the
                // same method group still matches.
                if (list[i].handler.Equals(handler))
                {
                    list[i].removed = true;
                    list.RemoveAt(i);
                    break;
                }
            }
            // Drops empty lists of GameObject owners, and then the owner's table, so destroyed
            // objects do not stay as keys.
            if (list.Count == 0 && owner != Global)
            {
                Dictionary<string, List<Listener>> table = _tables[owner];
                table.Remove(msg);
                if (table.Count == 0) _tables.Remove(owner);
            }
        }

        private static void Send(object owner, string msg, object param)
        {
            if (owner == null || msg == null) return;
            List<Listener> list = GetList(owner, msg, false);
            if (list == null || list.Count == 0) return;
            // The copy lets handlers add or remove listeners without breaking this enumeration.
            Listener[] snapshot = list.ToArray();
            foreach (Listener l in snapshot)
            {
                if (l.removed) continue;
                // подписчик уничтоженного объекта (его OnDisable/OnDestroy не отписал) не вызывается
                UnityEngine.Object target = l.handler.Target as UnityEngine.Object;
                // Unity's overloaded == reports a destroyed object as null while the reference is
                // still set; static handlers have no target and are still called.
                if (!ReferenceEquals(target, null) && target == null) continue;
                // Only MsgDelegate1 listeners receive param; MsgDelegate0 listeners are still
                // reached by a Call that carries a param.
                MsgDelegate1 d1 = l.handler as MsgDelegate1;
                if (d1 != null) d1(param);
                else ((MsgDelegate0)l.handler)();
            }
        }
    }
}
