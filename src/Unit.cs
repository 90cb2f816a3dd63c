/*
 * A type with a single meaningful value: every Unit equals every other, all hash to 0 and each
 * prints as "()", so Default can be returned wherever some result is required.
 */
namespace FunctionalProgramming;

using System;

public readonly struct Unit : IEquatable<Unit>
{
    public static readonly Unit Default = new();

    public bool Equals(Unit other) => true;

    public override bool Equals(object? obj) => obj is Unit;

    public override int GetHashCode() => 0;

    public static bool operator ==(Unit a, Unit b) => true;

    public static bool operator !=(Unit a, Unit b) => false;

    public override string ToString() => "()";
}
