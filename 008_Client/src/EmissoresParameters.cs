namespace Client
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Parâmetros de controle dos background services relacionados ao 
    /// processamento de emissores.
    /// </summary>
    public class EmissoresParameters
    {
        /// <summary>
        /// Indica se houve update na tabela Emissores.
        /// </summary>
        public bool IsEmissoresUpdate;

        /// <summary>
        /// Indica que é a inicialização da aplicação.
        /// </summary>
        public bool InitialLoad = true;

        /// <summary>
        /// Guarda a data e hora de exclusão dos emissores marcados como inativos.
        /// </summary>
        public DateTime LastInactiveEmissorDeletionDate = DateTime.Now.AddDays(-1);

        /// <summary>
        /// Lock de monitor para controle do update.
        /// </summary>
        public object Lock = new();

        /// <summary>
        /// Lista de cnpjs que serão atualizados em memória.
        /// </summary>
        public List<string> LstCNPJsForUpdate = new();
    }
}
