/*
 * Wraps an action so that disposing the returned object runs it, for example at the end of a using
 * block.
 */
using System;

namespace ixraren.boilerplate.common.module
{
    public sealed class Defer : IDisposable
    {
        private readonly Action _action;
        private Defer(Action action) { _action = action; }
        /// <summary>
        /// Runs the action on every call, so disposing twice runs it twice.
        /// </summary>
        public void Dispose() => _action();
        public static IDisposable Make(Action action) => new Defer(action);
    }
}
