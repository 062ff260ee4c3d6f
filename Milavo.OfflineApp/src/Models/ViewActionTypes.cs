/*
 * Bit flags: ForLogViews combines four bits (1+2+256+2048 = 2307), and StopActions combines two
 * (2+256 = 258).
 */
using System;

namespace Milavo.OfflineApp.Models
{
    [Flags]
    public enum ViewActionTypes
    {
        Unknown = 0,
        Play = 1,
        Pause = 2,
        Speed = 8,
        Complete = 256,
        LastPosition = 2048,
        ForLogViews = LastPosition | Complete | Pause | Play,
        StopActions = Complete | Pause
    }
}
