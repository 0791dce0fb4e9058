/*
 * Binds exports of a native SAT library to managed stdcall delegates. The library handle goes into
 * gDllHandle, and each Load_ method resolves one export by name through GetDelegateFromDLL,
 * keeping the delegate in a private static field. The matching lower-case wrapper invokes that
 * delegate and returns the native IntPtr result untouched. A wrapper called before its Load_
 * method finds the field null and throws NullReferenceException. Free releases the library and
 * clears the handle, so earlier delegates must be reloaded against a new handle before use.
 */
using System;
using System.Runtime.InteropServices;

namespace Client.Infrastructure.Services
{
    public static class IntegradorDll 
    {
        /// <summary>
        /// Module handle that every lookup uses; IntPtr.Zero means no library is loaded. Set it
        /// from LoadLibrary before any Load_ call.
        /// </summary>
        public static IntPtr gDllHandle = IntPtr.Zero;

        /// <summary>
        /// Passes subComando and cUF as plain integers, with no range checks here. The IntPtr
        /// result points to native memory, and reading it is left to the caller.
        /// </summary>
        public static IntPtr ativarSAT(int numeroSessao, int subComando, string codigoDeAtivacao, string CNPJ, int cUF)
        {
            return gAtivarSAT(numeroSessao, subComando, codigoDeAtivacao, CNPJ, cUF);
        }

        /// <summary>
        /// Each g-prefixed delegate field stays null until its Load_ method runs.
        /// </summary>
        private static AtivarSAT gAtivarSAT;

        /// <summary>
        /// Looks up the "AtivarSAT" export; the string must match the exported name exactly.
        /// </summary>
        public static void Load_AtivarSAT()
        {
            gAtivarSAT = (AtivarSAT)GetDelegateFromDLL("AtivarSAT", typeof(AtivarSAT));
        }

        public static IntPtr comunicarcertificadoICPBRASIL(int numeroSessao, string codigoDeAtivacao, string certificado)
        {
            return gComunicarCertificadoICPBRASIL(numeroSessao, codigoDeAtivacao, certificado);
        }

        private static ComunicarCertificadoICPBRASIL gComunicarCertificadoICPBRASIL;

        public static void Load_ComunicarCertificadoICPBRASIL()
        {
            gComunicarCertificadoICPBRASIL = (ComunicarCertificadoICPBRASIL)GetDelegateFromDLL("ComunicarCertificadoICPBRASIL", typeof(ComunicarCertificadoICPBRASIL));
        }

        /// <summary>
        /// No wrapper takes a lock, so concurrent calls reach the native function concurrently.
        /// </summary>
        public static IntPtr enviardadosvenda(int numeroSessao, string codigoAtivacao, string dadosVenda)
        {
            return gEnviarDadosVenda(numeroSessao, codigoAtivacao, dadosVenda);
        }

        private static EnviarDadosVenda gEnviarDadosVenda;

        public static void Load_EnviarDadosVenda()
        {
            gEnviarDadosVenda = (EnviarDadosVenda)GetDelegateFromDLL("EnviarDadosVenda", typeof(EnviarDadosVenda));
        }

        /// <summary>
        /// Takes chaveAcesso and dadosCancelamento as separate strings and passes both through
        /// unmodified.
        /// </summary>
        public static IntPtr cancelarultimavenda(int numeroSessao, string codigoAtivacao, string chaveAcesso, string dadosCancelamento)
        {
            return gCancelarUltimaVenda(numeroSessao, codigoAtivacao, chaveAcesso, dadosCancelamento);
        }

        private static CancelarUltimaVenda gCancelarUltimaVenda;

        public static void Load_CancelarUltimaVenda()
        {
            gCancelarUltimaVenda = (CancelarUltimaVenda)GetDelegateFromDLL("CancelarUltimaVenda", typeof(CancelarUltimaVenda));
        }

        /// <summary>
        /// Only this call and consultarnumerosessao take nSessionRandom, and ConsultarSAT needs no
        /// activation code.
        /// </summary>
        public static IntPtr consultarSAT(int nSessionRandom)
        {
            return gConsultarSAT(nSessionRandom);
        }

        private static ConsultarSAT gConsultarSAT;

        public static void Load_ConsultarSAT()
        {
            gConsultarSAT = (ConsultarSAT)GetDelegateFromDLL("ConsultarSAT", typeof(ConsultarSAT));
        }

        /// <summary>
        /// Declared before its wrapper but works like every other loader; testefimafim needs it
        /// called first.
        /// </summary>
        public static void Load_TesteFimAFim()
        {
            gTesteFimAFim = (TesteFimAFim)GetDelegateFromDLL("TesteFimAFim", typeof(TesteFimAFim));
        }

        public static IntPtr testefimafim(int numeroSessao, string codigoAtivacao, string dadosVenda)
        {
            return gTesteFimAFim(numeroSessao, codigoAtivacao, dadosVenda);
        }

        private static TesteFimAFim gTesteFimAFim;

        /// <summary>
        /// Needs only the session number and activation code, like bloquearSAT, desbloquearSAT,
        /// atualizarsoftwareSAT and extrairlogs.
        /// </summary>
        public static IntPtr consultarstatusoperacional(int numeroSessao, string codigoDeAtivacao)
        {
            return gConsultarStatusOperacional(numeroSessao, codigoDeAtivacao);
        }

        private static ConsultarStatusOperacional gConsultarStatusOperacional;

        public static void Load_ConsultarStatusOperacional()
        {
            gConsultarStatusOperacional = (ConsultarStatusOperacional)GetDelegateFromDLL("ConsultarStatusOperacional", typeof(ConsultarStatusOperacional));
        }

        /// <summary>
        /// Passes nSessionRandom first and numeroSessao last, in the order the delegate declares.
        /// </summary>
        public static IntPtr consultarnumerosessao(int nSessionRandom, string codigoAtivacao, int numeroSessao)
        {
            return gConsultarNumeroSessao(nSessionRandom, codigoAtivacao, numeroSessao);
        }

        private static ConsultarNumeroSessao gConsultarNumeroSessao;

        public static void Load_ConsultarNumeroSessao()
        {
            gConsultarNumeroSessao = (ConsultarNumeroSessao)GetDelegateFromDLL("ConsultarNumeroSessao", typeof(ConsultarNumeroSessao));
        }

        /// <summary>
        /// dadosConfiguracao is sent as one string, and its format is not checked here.
        /// </summary>
        public static IntPtr configurarinterfacederede(int numeroSessao, string codigoAtivacao, string dadosConfiguracao)
        {
            return gConfigurarInterfaceDeRede(numeroSessao, codigoAtivacao, dadosConfiguracao);
        }

        private static ConfigurarInterfaceDeRede gConfigurarInterfaceDeRede;

        public static void Load_ConfigurarInterfaceDeRede()
        {
            gConfigurarInterfaceDeRede = (ConfigurarInterfaceDeRede)GetDelegateFromDLL("ConfigurarInterfaceDeRede", typeof(ConfigurarInterfaceDeRede));
        }

        /// <summary>
        /// assinaturaCNPJs goes to the native call as one string; any formatting it needs happens
        /// before this call.
        /// </summary>
        public static IntPtr associarassinatura(int numeroSessao, string codigoDeAtivacao, string CNPJ, string assinaturaCNPJs)
        {
            return gAssociarAssinatura(numeroSessao, codigoDeAtivacao, CNPJ, assinaturaCNPJs);
        }

        private static AssociarAssinatura gAssociarAssinatura;

        public static void Load_AssociarAssinatura()
        {
            gAssociarAssinatura = (AssociarAssinatura)GetDelegateFromDLL("AssociarAssinatura", typeof(AssociarAssinatura));
        }

        public static IntPtr atualizarsoftwareSAT(int numeroSessao, string codigoDeAtivacao)
        {
            return gAtualizarSoftwareSAT(numeroSessao, codigoDeAtivacao);
        }

        private static AtualizarSoftwareSAT gAtualizarSoftwareSAT;

        public static void Load_AtualizarSoftwareSAT()
        {
            gAtualizarSoftwareSAT = (AtualizarSoftwareSAT)GetDelegateFromDLL("AtualizarSoftwareSAT", typeof(AtualizarSoftwareSAT));
        }

        public static IntPtr extrairlogs(int numeroSessao, string codigoDeAtivacao)
        {
            return gExtrairLogs(numeroSessao, codigoDeAtivacao);
        }

        private static ExtrairLogs gExtrairLogs;

        public static void Load_ExtrairLogs()
        {
            gExtrairLogs = (ExtrairLogs)GetDelegateFromDLL("ExtrairLogs", typeof(ExtrairLogs));
        }

        public static IntPtr bloquearSAT(int numeroSessao, string codigoDeAtivacao)
        {
            return gBloquearSAT(numeroSessao, codigoDeAtivacao);
        }

        private static BloquearSAT gBloquearSAT;

        public static void Load_BloquearSAT()
        {
            gBloquearSAT = (BloquearSAT)GetDelegateFromDLL("BloquearSAT", typeof(BloquearSAT));
        }

        public static IntPtr desbloquearSAT(int numeroSessao, string codigoDeAtivacao)
        {
            return gDesbloquearSAT(numeroSessao, codigoDeAtivacao);
        }

        private static DesbloquearSAT gDesbloquearSAT;

        public static void Load_DesbloquearSAT()
        {
            gDesbloquearSAT = (DesbloquearSAT)GetDelegateFromDLL("DesbloquearSAT", typeof(DesbloquearSAT));
        }

        public static void Load_TrocarCodigoDeAtivacao()
        {
            gTrocarCodigoDeAtivacao = (TrocarCodigoDeAtivacao)GetDelegateFromDLL("TrocarCodigoDeAtivacao", typeof(TrocarCodigoDeAtivacao));
        }

        /// <summary>
        /// novoCodigo and confNovoCodigo are forwarded as given; this wrapper does not compare
        /// them.
        /// </summary>
        public static IntPtr trocarcodigodeativacao(int numeroSessao, string codigoAtivacao, int opcao, string novoCodigo, string confNovoCodigo)
        {
            return gTrocarCodigoDeAtivacao(numeroSessao, codigoAtivacao, opcao, novoCodigo, confNovoCodigo);
        }

        private static TrocarCodigoDeAtivacao gTrocarCodigoDeAtivacao;

        /// <summary>
        /// With no CharSet set on these delegates, string arguments are marshalled as ANSI,
        /// null-terminated char pointers.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate IntPtr AssociarAssinatura(int numeroSessao, string codigoDeAtivacao, string CNPJ, string assinaturaCNPJs);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate IntPtr AtivarSAT(int numeroSessao, int subComando, string codigoDeAtivacao, string CNPJ,
            int cUF);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate IntPtr AtualizarSoftwareSAT(int numeroSessao, string codigoDeAtivacao);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate IntPtr BloquearSAT(int numeroSessao, string codigoDeAtivacao);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate IntPtr CancelarUltimaVenda(int numeroSessao, string codigoAtivacao, string chaveAcesso,
            string dadosCancelamento);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate IntPtr ComunicarCertificadoICPBRASIL(int numeroSessao, string codigoDeAtivacao,
            string certificado);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate IntPtr ConfigurarInterfaceDeRede(int numeroSessao, string codigoAtivacao,
            string dadosConfiguracao);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate IntPtr ConsultarNumeroSessao(int nSessionRandom, string codigoAtivacao, int numeroSessao);

        //recebe numeroSessaoRandom
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate IntPtr ConsultarSAT(int nSessionRandom);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate IntPtr ConsultarStatusOperacional(int numeroSessao, string codigoDeAtivacao);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate IntPtr DesbloquearSAT(int numeroSessao, string codigoDeAtivacao);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate IntPtr EnviarDadosVenda(int numeroSessao, string codigoAtivacao, string dadosVenda);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate IntPtr ExtrairLogs(int numeroSessao, string codigoDeAtivacao);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate IntPtr TesteFimAFim(int numeroSessao, string codigoAtivacao, string dadosVenda);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate IntPtr TrocarCodigoDeAtivacao(int numeroSessao, string codigoAtivacao, int opcao,
            string novoCodigo, string confNovoCodigo);

        /// <summary>
        /// Win32 entry points that manage the library: LoadLibrary yields the handle,
        /// GetProcAddress finds exports in it, and FreeLibrary releases it.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern bool FreeLibrary(IntPtr pDll);

        [DllImport("kernel32")]
        public static extern IntPtr GetProcAddress(IntPtr pDll, string pFunction);

        /// <summary>
        /// LoadLibrary returns IntPtr.Zero when the file cannot be loaded, the same value Free uses
        /// to mean no library.
        /// </summary>
        [DllImport("kernel32")]
        public static extern IntPtr LoadLibrary(string pFilename);

        /// <summary>
        /// Resolves pFunction in the loaded module and wraps it as a delegate of pType. A missing
        /// export makes GetProcAddress return IntPtr.Zero, and GetDelegateForFunctionPointer then
        /// throws ArgumentNullException.
        /// </summary>
        private static object GetDelegateFromDLL(string pFunction, Type pType)
        {
            var pAdress = GetProcAddress(gDllHandle, pFunction);
            return Marshal.GetDelegateForFunctionPointer(pAdress, pType);
        }

        /// <summary>
        /// Releases the handle only when one is set. Exceptions from FreeLibrary are swallowed, and
        /// its bool result is ignored.
        /// </summary>
        public static void Free()
        {
            if (gDllHandle != IntPtr.Zero)
            {
                try
                {
                    FreeLibrary(gDllHandle);
                }
                catch
                {
                }
            }

            // The handle is reset even when freeing failed, so a later Free does nothing and the
            // next use needs a fresh LoadLibrary.
            gDllHandle = IntPtr.Zero;
        }
    }
}
