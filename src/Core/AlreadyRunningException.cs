using System;

namespace Rendara.Core;

/// <summary>
/// Thrown by Do() when the same engine script is already in flight. Callers catch this
/// silently so a mashed button can't queue duplicate actions.
/// </summary>
public sealed class AlreadyRunningException : Exception
{
    /// <summary>
    /// The title is kept in the message so a rejected duplicate can be identified.
    /// </summary>
    public AlreadyRunningException(string title) : base("Already working on: " + title) { }
}
