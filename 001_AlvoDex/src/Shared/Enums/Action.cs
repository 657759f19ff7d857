/*
 * Action codes with explicit, gapped values 0, 3, 4 and 6; casting 5 gives an unnamed value.
 */
using System;

namespace AlvoDex.Shared.Enums
{
    internal enum Action
    {
        Widget = 0,
        ExecutableItemClick = 3,
        F9MenuClick = 4,
        HostInfo = 6
    }
}
