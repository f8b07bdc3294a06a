/*
 * Immutable record of an action applied to an entity and whether it succeeded; all three values
 * are set once in the constructor.
 */
namespace TalbeRia.Infrastructure.Model
{
    public class EntityChange<TEntity>
    {
        private EntityChangeAction action;
        private TEntity entity;
        private bool isSuccessful;

        public EntityChange(EntityChangeAction action, TEntity entity, bool isSuccessful)
        {
            this.action = action;
            this.entity = entity;
            this.isSuccessful = isSuccessful;
        }

        public EntityChangeAction Action => action;

        public bool IsSuccessful => isSuccessful;

        public TEntity Entity => entity;
    }
}
