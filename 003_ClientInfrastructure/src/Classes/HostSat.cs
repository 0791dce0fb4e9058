using Client.Common.Models;
using System;
using System.Threading;

namespace Client.Infrastructure.Classes
{
    /// <summary> Representa um Host de SAT e toda a logica de conexao como verificacao de erro, hora que ocorreu o erro etc </summary>
    public class HostSat : IComparable<HostSat>
    {
        #region Campos e construtores

        /// <summary>
        /// Never changes after construction, yet reads still take the read lock like every other
        /// property.
        /// </summary>
        private readonly long _iID;

        /// <summary>
        /// NoRecursion: a getter or setter must not call another locked member while it holds the
        /// lock, or the lock throws a LockRecursionException. OcorreuErroUltimoPeriodo therefore
        /// takes each value through a separate locked call.
        /// </summary>
        private readonly ReaderWriterLockSlim _lock;

        private readonly string _sURL;

        private bool _bOcorreuErro;

        private DateTime _dtUltimoErro;

        private int _iPrioridade;

        private int _iTempoEstabilizacao;

        private string _sNroSerie;

        /// <summary> Inicia uma nova instancia </summary>
        /// <param name="iID">Id do host de sat</param>
        /// <param name="sURL">URL do concentrador de SATs eg: http://childString:PORT/childString?p=NumeroSerie</param>
        /// <param name="sNroSerie">Numero de serie do SAT a ser consultado</param>
        /// <param name="iPrioridade">Prioridade deste host de SAT para ser usado</param>
        /// <param name="iTempoEstabilizacao">Tempo de Esterbilizacao para uma vez com erro este host voltar a ser usado </param>
        public HostSat(long iID, string sURL, string sNroSerie, int iPrioridade, int iTempoEstabilizacao)
        {
            _iID = iID;
            _lock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
            _sURL = sURL;
            // Starts at construction time, but OcorreuErroUltimoPeriodo only reads it once
            // _bOcorreuErro is true. Until the first RegistraErro, this value has no effect.
            _dtUltimoErro = DateTime.Now;
            _iPrioridade = iPrioridade;
            _iTempoEstabilizacao = iTempoEstabilizacao;
            _sNroSerie = sNroSerie;
        }

        #endregion Campos e construtores

        #region IComparable<HostSat>

        /// <summary>
        /// Orders by Prioridade ascending, so after a sort the lowest number comes first. A null
        /// other throws NullReferenceException.
        /// </summary>
        public int CompareTo(HostSat other)
        {
            return Prioridade.CompareTo(other.Prioridade);
        }

        #endregion IComparable<HostSat>

        /// <summary> Data do Ultimo erro lançado por este Host </summary>
        public DateTime DataUltimoErro
        {
            get
            {
                try
                {
                    _lock.EnterReadLock();
                    return _dtUltimoErro;
                }
                finally
                {
                    _lock.ExitReadLock();
                }
            }
        }

        /// <summary> Obtem a URL do metodo informado </summary>
        /// <param name="metodo">Metodo a ser chamado</param>
        /// <returns>URL do Metodo</returns>
        public string GetURLMetodo(MetodosSatDisponiveis metodo)
        {
            string sMetodo = Url + "ConcentradorSAT/";
            // An enum value with no case falls through and returns only the "ConcentradorSAT/"
            // base.
            switch (metodo)
            {
                case MetodosSatDisponiveis.ConsultaJSON:
                    sMetodo += "ConsultaJSON/";
                    break;

                case MetodosSatDisponiveis.ConsultarSAT:
                    sMetodo += "Consultar/";
                    break;

                case MetodosSatDisponiveis.ConsultarStatusOperacional:
                    sMetodo += "ConsultarStatus/";
                    break;

                case MetodosSatDisponiveis.ConsultarNumeroSessao:
                    sMetodo += "ConsultarNumeroSessao/";
                    break;

                case MetodosSatDisponiveis.TesteFimAFim:
                    sMetodo += "TesteFimAFim/";
                    break;

                case MetodosSatDisponiveis.EnviarDadosVenda:
                    sMetodo += "EnviarDadosVenda/";
                    break;

                case MetodosSatDisponiveis.CancelarUltimaVenda:
                    sMetodo += "CancelarUltimaVenda/";
                    break;
            }

            return sMetodo;
        }

        /// <summary> ID deste Host </summary>
        public long Id
        {
            get
            {
                try
                {
                    _lock.EnterReadLock();
                    return _iID;
                }
                finally
                {
                    _lock.ExitReadLock();
                }
            }
        }

        /// <summary> Indica se ocorreu erro </summary>
        public bool OcorreuErro
        {
            get
            {
                try
                {
                    _lock.EnterReadLock();
                    return _bOcorreuErro;
                }
                finally
                {
                    _lock.ExitReadLock();
                }
            }
        }

        /// <summary>
        /// Informa se Ocorreu Erro no Host SAT neste ultimo periodo, caso OCORREU erro e ja passou do TEMPO de ESTABILIZACAO, o registro de erro eh removido
        /// para o metodo informar FALSE
        /// </summary>
        /// <returns>TRUE caso tenha ocorrido erro nos ultimos X minutos X definido pelo TempoEstabilizacao, FALSE caso contrario</returns>
        public bool OcorreuErroUltimoPeriodo()
        {
            // Each property read below takes and releases the lock on its own. Another thread's
            // RegistraErro can land between these reads, so the check and the clear are not
            // atomic.
            if (!OcorreuErro)
            {
                return false;
            }

            // DateTime.Now is local time, so a clock or daylight-saving change can shorten or
            // stretch the cool-down.
            TimeSpan timespan = DateTime.Now - DataUltimoErro;
            // With TempoEstabilizacao = 5, an error 3 minutes old gives true and one 6 minutes old
            // gives false. With 0 or a negative value, the result is always false.
            bool result = timespan.TotalMinutes < TempoEstabilizacao;

            if (!result)
            {
                // A read path clears the flag here, so calling this method changes state once the
                // cool-down has passed.
                RemoveError();
                return false;
            }

            // Only true reaches this point.
            return result;
        }

        /// <summary> Prioridade para ser escolhido este host </summary>
        /// <value>Prioridade</value>
        public int Prioridade
        {
            get
            {
                try
                {
                    _lock.EnterReadLock();
                    return _iPrioridade;
                }
                finally
                {
                    _lock.ExitReadLock();
                }
            }
            set
            {
                try
                {
                    _lock.EnterWriteLock();
                    _iPrioridade = value;
                }
                finally
                {
                    _lock.ExitWriteLock();
                }
            }
        }

        /// <summary> Adiciona cota de erros para este host </summary>
        public void RegistraErro()
        {
            try
            {
                _lock.EnterWriteLock();
                // Each new error moves the timestamp, so repeated failures restart the full
                // cool-down.
                _bOcorreuErro = true;
                _dtUltimoErro = DateTime.Now;
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        /// <summary> Remove erro do host </summary>
        public void RemoveError()
        {
            try
            {
                _lock.EnterWriteLock();
                // Leaves _dtUltimoErro untouched. It stays stale but is ignored while the flag is
                // false.
                _bOcorreuErro = false;
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        /// <summary> Numero de serie referente deste Host de Sat </summary>
        /// <value>Numero de serie do Sat Host</value>
        public string sNroSerie
        {
            get
            {
                try
                {
                    _lock.EnterReadLock();
                    return _sNroSerie;
                }
                finally
                {
                    _lock.ExitReadLock();
                }
            }
            set
            {
                try
                {
                    _lock.EnterWriteLock();
                    _sNroSerie = value;
                }
                finally
                {
                    _lock.ExitWriteLock();
                }
            }
        }

        /// <summary> Tempo em MINUTOS para o host voltar a ser preferencia apos um erro </summary>
        /// <value>Tempo em MINUTOS</value>
        public int TempoEstabilizacao
        {
            get
            {
                try
                {
                    _lock.EnterReadLock();
                    return _iTempoEstabilizacao;
                }
                finally
                {
                    _lock.ExitReadLock();
                }
            }
            set
            {
                try
                {
                    _lock.EnterWriteLock();
                    _iTempoEstabilizacao = value;
                }
                finally
                {
                    _lock.ExitWriteLock();
                }
            }
        }

        /// <summary> URL do concentrador de SATs eg: http://childString:PORT/childString?p=NumeroSerie </summary>
        /// <value>URL do concentrador de SATs eg: http://childString:PORT/childString?p=NumeroSerie</value>
        public string Url
        {
            get
            {
                try
                {
                    _lock.EnterReadLock();
                    return _sURL;
                }
                finally
                {
                    _lock.ExitReadLock();
                }
            }
        }
    }
}
