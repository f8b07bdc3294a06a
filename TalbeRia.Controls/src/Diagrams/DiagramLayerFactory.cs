/*
 * Hands out diagram layers numbered by a running counter that starts at zero and can be reset or
 * reseeded.
 */
namespace TalbeRia.Controls.Diagrams
{
    using TalbeRia.Controls.Diagrams.Visuals;
    using TalbeRia.Core.Diagrams.Base;

    public class DiagramLayerFactory : IDiagramLayerFactory
    {
        private int _counter;

        public virtual void Reset()
        {
            _counter = 0;
        }

        public virtual IDiagramLayer Create()
        {
            return new WpfDiagramLayer(_counter++);
        }

        /// <summary>
        /// Reseeds the counter, so Create(5) returns layer 5 and the next plain Create returns 6.
        /// </summary>
        public IDiagramLayer Create(int id)
        {
            _counter = id;
            return this.Create();
        }
    }
}
