using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Graphics
{
    /// <summary>
    /// A fixed pool of timed canvas forces. Enumerating it yields only the active forces.
    /// </summary>
    public class CanvasForceCollection : IEnumerable<TimedCanvasForce>
    {
        private TimedCanvasForce[] forces;

        public CanvasForceCollection(int capacity)
        {
            forces = new TimedCanvasForce[capacity];
            for (int i = 0; i < capacity; i++)
            {
                // A zero duration leaves the slot inactive until it is used.
                forces[i] = new TimedCanvasForce(Vector2.Zero, 0.0f, 0.0f, 0.0f, 0.0f);
            }
        }

        /// <summary>
        /// Takes a free slot; when every slot is busy, the force that has run longest is replaced.
        /// </summary>
        public TimedCanvasForce CreateTimedForce(CanvasForceDesc desc)
        {
            TimedCanvasForce slot = null;
            foreach (TimedCanvasForce force in forces)
            {
                if (!force.Active)
                {
                    slot = force;
                    break;
                }
                if (slot == null || force.Timer > slot.Timer)
                    slot = force;
            }

            if (slot != null)
                slot.Init(desc);
            return slot;
        }

        public IEnumerator<TimedCanvasForce> GetEnumerator()
        {
            foreach (TimedCanvasForce force in forces)
            {
                if (force.Active)
                    yield return force;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
