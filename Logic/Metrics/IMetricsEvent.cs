/*
 * Describes a recorded gameplay event by its type, time and position, with a string round trip in
 * which LoadFromString reports success as a bool.
 */
using System;
using Microsoft.Xna.Framework;
using Shared.Utils;
using Microsoft.Xna.Framework.Graphics;
using Shared.Graphics;

namespace Logic.Metrics
{
    public interface IMetricsEvent
    {
        MetricsEventType Type { get; }
        float Time { get; }
        Vector2 Pos { get; }

        string SaveToString();
        bool LoadFromString(string line);
    }

    public enum MetricsEventType
    {
        StartGame,
        EnemyKilled,
        PlayerKilled,
        AreaCovered,
        FinishGame
    }

}
