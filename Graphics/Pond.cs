using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Shared.Graphics;

namespace Graphics
{
    /// <summary>
    /// Descriptor of a pond: a particle system whose particles float over the whole canvas.
    /// The particle settings (texture, size, colours, life, MaxParticles as the number of
    /// floating particles) come from the base descriptor.
    /// </summary>
    public class PondDesc : Shared.Particles.ParticleSystemDesc
    {
        public PondDesc()
        {
        }
    }

    /// <summary>
    /// Particles scattered over the canvas that drift and are pushed away by the actors swimming
    /// through them. They never die: their age only loops through the colour and size changes,
    /// and they bounce back from the canvas edges. A pond lasts until it is removed.
    /// </summary>
    public class Pond : Shared.Particles.ParticleSystem
    {
        /// <summary>
        /// Share of their velocity the particles lose per second
        /// </summary>
        public const float VelocityDamping = 2.0f;

        /// <summary>
        /// An actor disturbing the pond: it pushes the particles closer than actuationRadius away
        /// from it, with up to maxForce at its centre and nothing at the radius.
        /// </summary>
        public class PondActor
        {
            public ICanvasFXActor actor;
            public float maxForce;
            public float actuationRadius;
        }

        static Random rand = new Random();

        private CanvasInfo canvasInfo;
        private List<PondActor> actors = new List<PondActor>();

        public override bool Finished
        {
            get { return false; }
        }

        public Pond(ParticleSystemManager manager, PondDesc desc, CanvasInfo canvasInfo)
            : base(manager, desc, Matrix.Identity)
        {
            this.canvasInfo = canvasInfo;
            Scatter();
        }

        public void AddActor(PondActor actor)
        {
            if (!actors.Contains(actor))
                actors.Add(actor);
        }

        public override void Restart(Matrix transform)
        {
            base.Restart(transform);
            // The base constructor restarts before the canvas is known; the constructor scatters
            // afterwards.
            if (canvasInfo != null)
                Scatter();
        }

        /// <summary>
        /// Fills the canvas with particles at random places and ages, at rest.
        /// </summary>
        private void Scatter()
        {
            numParticles = particles.Length;
            for (int i = 0; i < numParticles; i++)
            {
                float x = canvasInfo.Left + (float)rand.NextDouble() * canvasInfo.Width;
                float y = canvasInfo.Top + (float)rand.NextDouble() * canvasInfo.Height;
                particles[i].pos = new Vector3(x, y, 0.0f);
                particles[i].vel = Vector3.Zero;
                particles[i].age = (float)rand.NextDouble() * desc.ParticlesLifeTime;
            }
        }

        public override void Update(float deltaTime)
        {
            time += deltaTime;

            float damping = MathHelper.Clamp(1.0f - VelocityDamping * deltaTime, 0.0f, 1.0f);
            float right = canvasInfo.Left + canvasInfo.Width;
            float bottom = canvasInfo.Top + canvasInfo.Height;

            for (int i = 0; i < numParticles; i++)
            {
                if (desc.ParticlesLifeTime > 0.0f)
                    particles[i].age = (particles[i].age + deltaTime) % desc.ParticlesLifeTime;

                Vector3 vel = particles[i].vel + desc.Acceleration * deltaTime;
                foreach (PondActor pondActor in actors)
                {
                    if (pondActor.actor == null || !pondActor.actor.Active || pondActor.actuationRadius <= 0.0f)
                        continue;

                    Vector2 actorPos = pondActor.actor.ActorPos;
                    Vector2 diff = new Vector2(particles[i].pos.X - actorPos.X, particles[i].pos.Y - actorPos.Y);
                    float dist = diff.Length();
                    if (dist <= 0.0f || dist >= pondActor.actuationRadius)
                        continue;

                    // Linear falloff, like the canvas forces: full force at the actor, none at
                    // the radius.
                    float force = (1.0f - dist / pondActor.actuationRadius) * pondActor.maxForce;
                    diff *= force * deltaTime / dist;
                    vel += new Vector3(diff, 0.0f);
                }
                vel *= damping;

                Vector3 pos = particles[i].pos + vel * deltaTime;
                if (pos.X < canvasInfo.Left || pos.X > right)
                {
                    pos.X = MathHelper.Clamp(pos.X, canvasInfo.Left, right);
                    vel.X = -vel.X;
                }
                if (pos.Y < canvasInfo.Top || pos.Y > bottom)
                {
                    pos.Y = MathHelper.Clamp(pos.Y, canvasInfo.Top, bottom);
                    vel.Y = -vel.Y;
                }

                particles[i].pos = pos;
                particles[i].vel = vel;
            }
        }

        public override void DebugRender(DrawHelper drawer)
        {
            foreach (PondActor pondActor in actors)
            {
                if (pondActor.actor == null)
                    continue;
                Vector2 p = pondActor.actor.ActorPos;
                drawer.DrawCircle(new Vector3(p.X, p.Y, 0.0f), Vector3.UnitZ, pondActor.actuationRadius, 16, Color.CornflowerBlue);
            }
        }
    }
}
