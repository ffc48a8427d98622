// Stands in for the host editor: its messages, handed on to MvvmLight's Messenger.
using System;
using GalaSoft.MvvmLight.Messaging;

namespace DalviTra
{
    public enum CommonEvents
    {
        KeyDown,
        SelectShape,
        UnSelectShape
    }

    public class MsgBase
    {
        public object data;
    }

    public static class MessengerHelper
    {
        public static void Register(object recipient, object token, Action<MsgBase> action)
        {
            Messenger.Default.Register(recipient, token, action);
        }

        public static void Send(object token, object data)
        {
            Messenger.Default.Send(new MsgBase { data = data }, token);
        }
    }
}
