/*
 * Contract for a registry of IAction objects keyed by Type. Actions can be registered by type, by
 * a supplied instance, or by a separate implementing type. They can then be looked up, tested for,
 * removed, or executed with arguments.
 */
using System;

namespace Devart.IoC
{
    public interface IActionService
    {
        IAction this[Type actionType] { get; }

        void RegisterAction<TAction>() where TAction : IAction;

        void RegisterAction(Type actionType);

        void RegisterAction(Type actionType, IAction action);

        void RegisterAction(Type actionType, Type actionInstanceType);

        void UnregisterAction(Type actionType);

        bool HasAction(Type actionType);

        bool HasAction<T>() where T : IAction;

        IAction GetAction(Type actionType);

        T GetAction<T>() where T : IAction;

        bool ExecuteAction(Type actionType, params object[] args);

        bool ExecuteAction<T>(params object[] args) where T : IAction;
    }
}
