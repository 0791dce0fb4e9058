/*
 * Database lifecycle states 0 to 5, followed by alias names. NotExists is 0, the default, so an
 * unset status reads as not existing. Updated gathers six aliases, among them Ok, COMPLETED and
 * DataBaseIsReady, so testing any of them is the same test as Updated.
 */
namespace Client.Common.Models
{
    public enum DataBaseStatus
    {
        NotExists = 0,
        Creating = 1,
        Created = 2,
        Updating = 3,
        Updated = 4,
        Error = 5,
        /// <summary>
        /// The names below are the other spellings callers use for the same states.
        /// </summary>
        NoExiste = NotExists,
        DataBaseNaoCriado = NotExists,
        NOT_STARTED = NotExists,
        Creando = Creating,
        GENERATING = Creating,
        Criado = Created,
        DataBaseExists = Created,
        Actualizando = Updating,
        UPDATING = Updating,
        Atualizado = Updated,
        DataBaseAtualizado = Updated,
        DataBaseIsReady = Updated,
        UPDATED = Updated,
        COMPLETED = Updated,
        Ok = Updated,
        ErrorInicializacao = Error,
        DataBaseErro = Error,
        ERROR = Error,
        UpgradeError = Error
    }
}
