using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace Logic
{
    /// <summary>
    /// A struct holding a reference-type list. Plain assignment shares the list, while the copy
    /// constructor gives the copy a list of its own.
    /// </summary>
    public struct CanvasPoint
    {

        #region Atributos
        public Point pos;
        public Canvas canvas;
        public List<Thread> threads;
        #endregion


        #region Constructores

        /// <summary>
        /// Construye un punto del canvas a partir del canvas y del punto entregado por parametro
        /// </summary>
        /// <param name="canvas">Canvas al que esta en convenio el punto</param>
        /// <param name="pt">Punto en el plano entregado en formato entero y en coordenadas del plano</param>
        public CanvasPoint(Canvas canvas, Point pt)
        {
            this.canvas = canvas;
            this.pos = pt;
            this.threads = new List<Thread>();
            // Fills the list with every thread that contains this point, which can be several
            // where threads meet.
            canvas.Web.FindThreads(pt, ref threads);
        }


        /// <summary>
        /// Construye un punto del canvas a partir del canvas y del punto entregado por parametro
        /// </summary>
        /// <param name="canvas">Canvas al que esta en convenio el punto</param>
        /// <param name="pt">Punto en el plano entregado en formato decimal y en coordenadas del plano</param>
        public CanvasPoint(Canvas canvas, Vector2 pt)
        {

            this.canvas = canvas;

            // Rounds to the nearest integer grid point. Midpoints round to even, so 2.5 gives 2
            // and 3.5 gives 4.
            double x = System.Math.Round(pt.X);
            double y = System.Math.Round(pt.Y);

            this.pos = new Point((int)x, (int)y);

            this.threads = new List<Thread>();

            canvas.Web.FindThreads(pos, ref threads);
        }

        /// <summary>
        /// Contruye un sutructura CanvasPoint a partir de otra entregada por copia.
        /// </summary>
        /// <param name="other">Estructura por copiar</param>
        public CanvasPoint(CanvasPoint other)
        {

            this.canvas = other.canvas;

            this.pos = other.pos;

            this.threads = new List<Thread>();

            for (int i = 0; i < other.threads.Count; i++)
            {
                this.threads.Add(other.threads[i]);
            }
        }


        #endregion

        #region Métodos

        /// <summary>
        /// Retorna true si la dirección entregada por el usuario es válida.
        /// Considerando eso, una dirección o versor es válido si pertenece a alguna de las
        /// curvas a las que pertenece el punto.
        /// </summary>
        /// <param name="dir">Vector a analizar</param>
        /// <returns>
        /// Retorna true si el vector dir es válido, de lo contrario, retorna false, ya sea por que
        /// no pertenezca a la curva o no siga una dirección vertical u horizontal.
        /// </returns>
        public bool IsValidDirection(Vector2 dir)
        {

            Point dirPt = new Point((int)(System.Math.Round(dir.X)), (int)(System.Math.Round(dir.Y)));
            return IsValidDirection(dirPt);
        }

        /// <summary>
        /// Retorna true si la dirección entregada por el usuario es válida.
        /// Considerando eso, una dirección o versor es válido si pertenece a alguna de las
        /// curvas a las que pertenece el punto.
        /// </summary>
        /// <param name="dir">Vector a analizar</param>
        /// <returns>
        /// Retorna true si el vector dir es válido, de lo contrario, retorna false, ya sea por que
        /// no pertenezca a la curva o no siga una dirección vertical u horizontal.
        /// </returns>
        public bool IsValidDirection(Point dir)
        {

            // Diagonals are rejected. The zero vector always counts as valid, since it means
            // standing still.
            if (dir.X != 0 && dir.Y != 0)
            {
                return false;
            }
            else if (dir.X == 0 && dir.Y == 0)
            {
                return true;
            }


            bool threadFlag = false;

            for (int i = 0; !threadFlag && i < threads.Count; i++)
            {
                Thread th = threads[i];
                if (th.IsHorizontal && dir.X != 0)
                {
                    // The test is whether the neighbouring grid cell lies on a thread aligned with
                    // the move. This assumes dir is one step long.
                    Point nextToPt = new Point(pos.X + dir.X, pos.Y + dir.Y);
                    if (th.PointInThread(nextToPt))
                    {
                        threadFlag = true;
                    }
                }
                else if (th.IsVertical && dir.Y != 0)
                {
                    Point nextToPt = new Point(pos.X + dir.X, pos.Y + dir.Y);
                    if (th.PointInThread(nextToPt))
                    {
                        threadFlag = true;
                    }
                }
            }

            return threadFlag;


        }

        /// <summary>
        /// Retorna true si el vector direccion pasado por parametro es una dirección válida para un nuevo thread.
        /// Para determinar lo anterior, es necesario que el vector pasado por parámetro sea unitario y vertical u
        /// horizontal, además de pertenecer a una desde la que no se pueda acceder por las direcciones de los threads. 
        /// </summary>
        /// <param name="dir">Vector dirección a analizar por si sea válido o no para un thread nuevo. </param>
        /// <returns>Retorna true si el vector entregado por parámetro es válido. En caso contrario, retorna false.</returns>
        public bool IsValidNewThreadDir(Vector2 dir)
        {

            Point dirPt = new Point((int)(System.Math.Round(dir.X)), (int)(System.Math.Round(dir.Y)));

            return IsValidNewThreadDir(dirPt);
        }

        /// <summary>
        /// Retorna true si el vector direccion pasado por parametro es una dirección válida para un nuevo thread.
        /// Para determinar lo anterior, es necesario que el vector pasado por parámetro sea unitario y vertical u
        /// horizontal, además de pertenecer a una desde la que no se pueda acceder por las direcciones de los threads. 
        /// </summary>
        /// <param name="dir">Vector dirección a analizar por si sea válido o no para un thread nuevo. </param>
        /// <returns>Retorna true si el vector entregado por parámetro es válido. En caso contrario, retorna false.</returns>
        public bool IsValidNewThreadDir(Point dir)
        {

            if (dir.X != 0 && dir.Y != 0)
            {
                return false;
            }
            if (dir.X == 0 && dir.Y == 0)
            {
                return false;
            }

            // Clamps the direction to a unit step, so (0,5) is tested as (0,1).
            if (dir.X > 1) dir.X = 1; else if (dir.X < -1) dir.X = -1;
            if (dir.Y > 1) dir.Y = 1; else if (dir.Y < -1) dir.Y = -1;

            bool flag = false;

            for (int i = 0; !flag && i < threads.Count; i++)
            {
                Thread th = threads[i];
                flag = th.InsideDirNorm == dir;
            }

            // A new thread direction must point toward the inside of an existing thread, and it
            // must not be a move already possible along a thread.
            flag = flag && !IsValidDirection(dir);

            return flag;
        }

        /// <summary>
        /// Se asigna un nuevo punto entregado en formato punto flotante coordenadas del plano al
        /// punto actual de manera de trasladar el cursor a otro punto en el plano.
        /// </summary>
        /// <param name="pt">Nuevo punto en el plano por el que pasará el cursor en coordenadas del plano.</param>
        /// <param name="thread">Thread por el que se está pasando el punto.</param>
        public void Set(Vector2 pt, Thread thread)
		{
            
            // Rounds to the grid. The point then belongs to exactly the given thread, and any
            // other threads at a junction are dropped.
            double x = (int)(System.Math.Round(pt.X));
            double y = (int)(System.Math.Round(pt.Y));

            this.pos = new Point((int)x, (int)y);

            threads.Clear();
            threads.Add(thread);

		}

        /// <summary>
        /// Avanza el punto a lo largo de los threads la distancia entregada por parámetro,
        /// pasando a los threads siguientes cuando sea necesario.
        /// </summary>
        /// <param name="dist">Distancia a recorrer.</param>
        /// <returns>Retorna el punto resultante.</returns>
        public CanvasPoint Forward(float dist)
        {
            if (threads.Count == 0) return this;
            float remainderDist = dist;

            // Elimina los threads de la lista para en caso de exito agregar el que contenga la posicion final. 
            Thread th = threads[0];
            // The thread list is rebuilt with the thread where the walk ends. If Next runs out,
            // the walk stops at the end of the last thread.
            this.threads.Clear();

            while (remainderDist > 0 && th != null)
            {

                float t = th.GetTFromPoint(pos);

                float front = th.DistanceToEndOfThread(t);

                if (front > remainderDist)
                {
                    threads.Add(th);
                    float t2 = t + remainderDist / th.Length;
                    Vector2 newPos = th.GetPosFromT(t2);

                    pos = new Point((int)System.Math.Round(newPos.X), (int)System.Math.Round(newPos.Y));
                    remainderDist = 0;
                }
                else if (front == remainderDist)
                {
                    threads.Add(th);
                    if (th.Next != null) threads.Add(th.Next);

                    pos = th.EndPoint;
                    remainderDist = 0;

                }
                else
                {
                    // Steps onto the next thread's start, or stops at the end of the last thread.
                    if (th.Next == null)
                    {
                        threads.Add(th);
                        pos = th.EndPoint;
                        break;
                    }
                    th = th.Next;
                    remainderDist -= front;
                    pos = th.StartPoint;
                }

            }

            return this;
        }

        /// <summary>
        /// Mirror of Forward that follows Prev links and measures distance back to each thread's
        /// start.
        /// </summary>
        public CanvasPoint Backward(float dist)
        {
            if (threads.Count == 0) return this;
            float remainderDist = dist;

            // Elimina los threads de la lista para en caso de exito agregar el que contenga la posicion final. 

            Thread th = threads[0];
            this.threads.Clear();

            while (remainderDist > 0 && th != null)
            {

                float t = th.GetTFromPoint(pos);

                float back = th.DistanceToStartOfThread(t);

                if (back > remainderDist)
                {
                    threads.Add(th);
                    float t2 = t - remainderDist / th.Length;
                    Vector2 newPos = th.GetPosFromT(t2);

                    pos = new Point((int)System.Math.Round(newPos.X), (int)System.Math.Round(newPos.Y));
                    remainderDist = 0;
                }
                else if (back == remainderDist)
                {
                    threads.Add(th);
                    if (th.Prev != null) threads.Add(th.Prev);

                    pos = th.StartPoint;
                    remainderDist = 0;

                }
                else
                {
                    // Steps onto the previous thread's end, or stops at the start of the first
                    // thread.
                    if (th.Prev == null)
                    {
                        threads.Add(th);
                        pos = th.StartPoint;
                        break;
                    }
                    th = th.Prev;
                    remainderDist -= back;
                    pos = th.EndPoint;
                }

            }

            return this;
        }

        #endregion
    }
}
