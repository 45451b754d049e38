/*
 * Runs the polling loop that drives every registered terminal through its state machine over one
 * shared ComunicacaoInner port. While the Senior link is up, each pass first applies removals and
 * updates queued by other threads. It then gives each terminal one Processar call under a lock on
 * that terminal, and checks whether its biometric templates are due to be saved. Saving runs on a
 * thread-pool worker, and a new save starts only when no terminal has processoGravacao set. When
 * Senior is down, the loop sleeps and periodically retries the connection.
 */
using System;
using System.Collections.Generic;
using DriverAcessoService.Acesso.Entidades;
using DriverAcessoService.Acesso.Estados;
using static DriverAcessoService.Acesso.Estados.Enumeradores;
using DriverAcessoService.LOG;
using Tallania.Entidades;
using DriverAcessoBrimeno.DAO.DA;
using DriverAcessoBrimeno.DAO.Entidade;
using ThreadState = System.Threading.ThreadState;

namespace DriverAcessoService.Acesso
{
    /// <summary>
    /// Classe que contém os inners e fazer o controle dos mesmos.
    /// </summary>
    public class Maquina
    {
        /// <summary>
        /// Created on the first getInstance call. The loop reads listInner through this instance.
        /// </summary>
        private static Maquina maquina;
        /// <summary>
        /// Terminals polled by the loop. LimparListaEquipamentos and InicializarListaInner replace
        /// it, and CriarInners and RemoverIdependenteDoTipo change it.
        /// </summary>
        private List<AbstractInner> listInner;
        /// <summary>
        /// Time of the last old-notification cleanup. It is reset when IniciarControle starts.
        /// </summary>
        private DateTime dtRemoveDados = new DateTime();
        /// <summary>
        /// Loop flag. IniciarControle sets it to true; PararControle or the setter clears it, which
        /// ends the loop after the current pass.
        /// </summary>
        private bool comunicando;
        /// <summary>
        /// One port shared by all terminals, passed by ref to each state's Processar.
        /// </summary>
        private ComunicacaoInner comunicacaoInner;

        /// <summary>
        /// Terminal numbers queued by RemoverInner from other threads. RemoverInners applies them
        /// inside the loop.
        /// </summary>
        private List<int> innersParaRemover = new List<int>();
        /// <summary>
        /// Devices queued by AdicionarAtualizarInner. Each add resets tempoAtualizar, so the batch
        /// is applied only after the queue has been quiet for 2 seconds.
        /// </summary>
        private List<DispositivoGerenciador> dispositivosParaAtualizar = new List<DispositivoGerenciador>();
        /// <summary>
        /// Time of the last update request. RemoverInners waits 1.5 s after it and
        /// AtualizarDispositivos waits 2 s.
        /// </summary>
        private DateTime tempoAtualizar = DateTime.Now;

        /// <summary>
        /// Used by AdicionarInner as its lock object.
        /// </summary>
        private List<DispositivoGerenciador> dispositivosParaAdicionar = new List<DispositivoGerenciador>();

        public Maquina()
        {
            comunicacaoInner = new ComunicacaoInner();

            listInner = new List<AbstractInner>();
        }

        public static Maquina getInstance()
        {
            if (maquina == null)
            {
                maquina = new Maquina();
            }
            return maquina;
        }

        private int ContarSleep(int countSleep)
        {
            if (countSleep++ > 20)
            {
                System.Threading.Thread.Sleep(1);
            }
            return countSleep;
        }
        /// <summary>
        /// Lista com todos os inners que existem na maquina.
        /// </summary>
        public List<AbstractInner> ListInner
        {
            get { return listInner; }
        }

        /// <summary>
        /// Se a maquina está se comunicando ou não.
        /// </summary>
        public Boolean Comunicando
        {
            get { return comunicando; }
            set { comunicando = value; }
        }
        /// <summary>
        /// Método que farão o controle de estados da comunicação.
        /// </summary>
        public void IniciarControle()
        {
            // Counts one-second waits while Senior is disconnected. AliviarMaquina also uses it as
            // its step counter, so both counts share this variable.
            var countPingSenior = 0;
            dtRemoveDados = DateTime.Now;
            comunicando = true;

            // The port number is read from the registry and converted. If the port cannot be
            // opened, the loop never starts and only a notification is stored.
            if (comunicacaoInner.AbrirPortaComunicacao(Convert.ToInt32(Registro.getInstance().PortaInner)))
            {
                while (comunicando)
                {
                #region "Comunicando"

                    // Terminals are polled only while the Senior link is up.
                    if (Senior.getInstance().Conectado)
                    {
                        // Queued removals and updates are applied here, before the foreach over
                        // listInner begins.
                        RemoverInners();
                        AtualizarDispositivos();
                       
                        // An empty list restarts the Senior connection through ReiniciarDriver,
                        // which blocks this thread for about 16.5 s (1.5 s + 15 s of sleeps).
                        if (getInstance().listInner.Count > 0)
                        {
                            foreach (var innerAtual in getInstance().listInner)
                            {
                                try
                                {
                                    RegistrarMudancaEstado(innerAtual);
                                    // The terminal's answer (ComunicacaoInner.Avancar) waits for the
                                    // end of the pass: a state may choose its next state after it sends.
                                    lock (innerAtual)
                                    {
                                        innerAtual.EstadoAtual.Processar(innerAtual, ref comunicacaoInner);
                                    }
                                    // The biometric save check runs after the state step, outside
                                    // the terminal's lock.
                                    tratamentoBiometrias(innerAtual);
                                }
                                catch (Exception ex)
                                {
                                    // An exception from one terminal is logged under device 0, and
                                    // the loop continues with the next terminal.
                                    Log.GetInstance().GravaLogException(0, ex.Message + "\r\n" + ex.StackTrace);
                                }
                                // Adds a short pause of 3 ms roughly every 100 terminal steps.
                                AliviarMaquina(ref countPingSenior);
                            }
                        }
                        else
                        {
                            ReiniciarDriver("Não existem equipamentso sendo cadastrados, a comunicação será reiniciada");
                        }
                    }
                    else
                    {
                        // Nothing happens while a connection attempt is in progress. Otherwise,
                        // from a counter of 0, the 32nd one-second wait (about 32 s) starts a new
                        // connection and resets the counter.
                        if (!Senior.getInstance().processandoConexao)
                        {
                            System.Threading.Thread.Sleep(1000);
                            if (countPingSenior++ > 30)
                            {
                                Senior.getInstance().IniciarComunicacao();
                                countPingSenior = 0;
                            }
                        }
                    }
                    
                    // Runs on every pass, whatever the Senior state.
                    RemoverNotificacoesAntigas();

                #endregion
                }
                // Reached once comunicando turns false.
                comunicacaoInner.FecharPortaComunicacao();

            }
            else
            {
                // Device 0 marks a general notification that is not tied to one terminal.
                var notificacao = new Notificacao(0, "Não foi possível iniciar a comunicação com os equipamentos.");
                NotificacaoDAO.getInstance().Adicionar(notificacao);
            }

        }
        #region "Biometria"

        private void tratamentoBiometrias(AbstractInner innerAtual)
        {
            try
            {
                // The wait grows with pending work: 30 s plus one second per 10 pending templates,
                // using integer division. For example, 250 pending gives 30 + 25 = 55 s, and 9
                // pending gives 30 s.
                int intervalo = 30;
                if (innerAtual.Templates.TemplatesEnvioBase.Count > 0)
                    intervalo += innerAtual.Templates.TemplatesEnvioBase.Count/10;

                // A save is attempted only when templates are pending and more than intervalo
                // seconds have passed since the last attempt. Math.Abs makes the gap positive
                // whichever time is later.
                if (innerAtual.Templates.TemplatesEnvioBase.Count > 0 &&
                    Math.Abs(innerAtual.AguardaGravacaoTemplate.Subtract(DateTime.Now).TotalSeconds) > intervalo)
                {
                    // The time is stamped before checking for other savers, so a refused attempt
                    // also waits a full interval before it retries.
                    innerAtual.AguardaGravacaoTemplate = DateTime.Now;

                    Log.GetInstance().GravarLogInner(innerAtual, "Cadastrando " + innerAtual.Templates.TemplatesEnvioBase.Count +
                        " templates na base de dados para este Inner -> os dados serão Inseridos - no máximo em: " + intervalo,true);
                    
                    // Starts a save only if no terminal in the list is flagged as saving.
                    if (getInstance().listInner.Find(a=>a.Templates.processoGravacao) == null)
                    {
                        lock (Senior.balanceLockBio)
                        {
                            // The flag is set on the loop thread before the worker is queued, so
                            // the next pass already sees this terminal as busy.
                            innerAtual.Templates.processoGravacao = true;
                            // GravarBiometrias works from TemplatesEnvio and not from the pending
                            // list itself.
                            innerAtual.Templates.TemplatesEnvio.AddRange(innerAtual.Templates.TemplatesEnvioBase);
                            System.Threading.ThreadPool.QueueUserWorkItem(GravarBiometrias, innerAtual);
                        }
                    }
                    else
                    {
                        // Logs each busy terminal that blocked this save.
                        foreach (var inner in getInstance().listInner.FindAll(a => a.Templates.processoGravacao))
                        {
                            Log.GetInstance().GravarLogInner(innerAtual, "Não pode processar os templates, devido ao Inner " + inner.Numero, true);
                        }
                        
                    }
                }
            }
            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// Thread-pool worker queued by tratamentoBiometrias. A template that matches a
        /// TemplatesBase entry by device and card is written as an update only when its first
        /// template differs; either way it is marked Update. Unmatched templates are added to
        /// TemplatesBase and inserted in one batch. Finally EventoEnviarTemplate is queued on the
        /// terminal and processoGravacao is cleared.
        /// </summary>
        private void GravarBiometrias(object o)
        {
            var innerAtual = (AbstractInner) o;
            try
            {
                System.Threading.Thread.Sleep(10);

                if (innerAtual != null &&  innerAtual.Templates != null && innerAtual.Templates.TemplatesEnvio != null)
                    Log.GetInstance().GravarLogInner(innerAtual,
                        "Inicio da Gravação de: " + innerAtual.Templates.TemplatesEnvio.Count + " templates -> no dispositivo: ", true);

                foreach (var template in innerAtual.Templates.TemplatesEnvio)
                {
                    var templateBase = innerAtual.Templates.TemplatesBase.Find(a => a.dispositivo == template.dispositivo && a.Cartao == template.Cartao);
                    if (templateBase != null)
                    {
                        // Compares the hex text of only the first template of each pair. If they
                        // are equal, the write is skipped, but the template is still marked as
                        // handled.
                        if (!BitConverter.ToString(templateBase.Templates[0]).Equals(
                                BitConverter.ToString(template.Templates[0])))
                        {
                            var templateNovo = new Template();
                            templateNovo.Cartao = template.Cartao;
                            templateNovo.CarregarTemplates(template.Templates);
                            // Stored under this terminal's Numero with Enviado set to false.
                            templateNovo.Dispositivo = innerAtual.Numero;
                            templateNovo.TecnologiaBio = (int) template.TecnologiaBio;
                            templateNovo.Enviado = false;

                            TemplateDAO.getInstance().Atualizar(templateNovo);
                        }
                        template.Update = true;
                        System.Threading.Thread.Sleep(2);
                    }
                }

                var templatesNovos = new List<Template>();

                // Templates not matched above are new. They join the in-memory base so later
                // batches find them, and they are collected for a single batch insert.
                foreach (var template in innerAtual.Templates.TemplatesEnvio.FindAll(a => a.Update == false))
                {
                    innerAtual.Templates.TemplatesBase.Add(template);

                    var templateNovo = new Template();
                    templateNovo.Cartao = template.Cartao;
                    templateNovo.CarregarTemplates(template.Templates);
                    templateNovo.Dispositivo = innerAtual.Numero;
                    templateNovo.TecnologiaBio = (int)template.TecnologiaBio;
                    templateNovo.Enviado = false;

                    templatesNovos.Add(templateNovo);
                    System.Threading.Thread.Sleep(2);
                }

                // Inserts all new templates in one call, then queues EventoEnviarTemplate on the
                // terminal.
                TemplateDAO.getInstance().InserirTemplateLote(templatesNovos);
                innerAtual.EventoAtualizacoes.Add(AlteracoesSenior.EventoEnviarTemplate);
                // Only the copied batch leaves the pending list; templates that arrived meanwhile
                // wait for the next pass.
                innerAtual.Templates.TemplatesEnvioBase.RemoveAll(innerAtual.Templates.TemplatesEnvio.Contains);
                innerAtual.Templates.processoGravacao = false;



                if (innerAtual != null && innerAtual.Templates != null && innerAtual.Templates.TemplatesEnvio != null)
                    Log.GetInstance().GravarLogGeral("Termino da gravação: " + innerAtual.Templates.TemplatesEnvio.Count + " templates -> no dispositivo: " + innerAtual.Dispositivo);
            }
            catch (Exception ex)
            {
                Log.GetInstance().GravaLogException(ex);
            }
        }

        #endregion

        #region "Conexão"

        /// <summary>
        /// Restarts the Senior connection. It marks the link as disconnected, disconnects, waits 15
        /// s, then reconnects with the server, port, driver number and certificate taken from the
        /// registry. Errors are logged and not rethrown.
        /// </summary>
        private static void ReiniciarDriver(string motivo)
        {
            try
            {
                System.Threading.Thread.Sleep(1500);
                Log.GetInstance().GravarLogGeral(motivo);
                Senior.getInstance().Conectado = false;

                Senior.getInstance().Driver.Desconectar();
                System.Threading.Thread.Sleep(15000);
                Senior.getInstance().Driver.Conectar(Registro.getInstance().ServidorSenior, Convert.ToInt32(Registro.getInstance().PortaSenior),
                    Convert.ToInt16(Registro.getInstance().Driver), Senior.getInstance().getCertificado(Registro.getInstance().CaminhoCertificado));
            }
            catch (Exception ex)
            {
                Log.GetInstance().GravaLogException(ex);
            }
        }
        /// <summary>
        /// Increments the counter on every call. Once the old value exceeds 100, it resets to 0 and
        /// sleeps 3 ms; from a counter of 0, the sleep happens on the 102nd call.
        /// </summary>
        private static int AliviarMaquina(ref int countcomun)
        {
            if (countcomun++ > 100)
            {
                countcomun = 0;
                System.Threading.Thread.Sleep(3);
            }
            return countcomun;
        }
        #endregion

        #region "Outros Métodos"

        /// <summary>
        /// Runs at most once in the midnight hour. The clock hour must be 0, and more than 2 hours
        /// must have passed since the last cleanup or since the loop started.
        /// </summary>
        private void RemoverNotificacoesAntigas()
        {
            if (Math.Abs(DateTime.Now.Subtract(dtRemoveDados).TotalHours) > 2 && DateTime.Now.Hour == 0)
            {
                dtRemoveDados = DateTime.Now;
                NotificacaoDAO.getInstance().RemoverNotificacoesAntigas();
            }
        }

        /// <summary>
        /// AguardarComando is not recorded, so waiting between commands never overwrites
        /// EstadoAnterior. Terminals with a device number of 0 or less still update EstadoAnterior
        /// but are not logged.
        /// </summary>
        private void RegistrarMudancaEstado(AbstractInner innerAtual)
        {
            if (innerAtual.EstadoAnterior != innerAtual.EstadoAtual && !(innerAtual.EstadoAtual is AguardarComando))
            {
                innerAtual.EstadoAnterior = innerAtual.EstadoAtual;
                if (innerAtual.Dispositivo > 0)
                {
                    Log.GetInstance().GravarLogInner(innerAtual, "Mudança de estado",false);
                }
            }
        }

        /// <summary>
        /// Replaces the list instead of clearing it, so a foreach that is already running keeps
        /// iterating the old list object.
        /// </summary>
        public void LimparListaEquipamentos()
        {
            try
            {
                listInner = new List<AbstractInner>();
                System.Threading.Thread.Sleep(1);
            }
            catch (Exception ex)
            {
                Log.Logs.GravaLogException(0, ex.Message + " Caminho : " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Ends the loop after its current pass, closes the shared port and sets the device status
        /// to false in the database.
        /// </summary>
        public void PararControle()
        {
            try
            {
                comunicando = false;
                comunicacaoInner.FecharPortaComunicacao();
                DispositivoDao.getInstance().AtualizarStatus(false);
            }
            catch (Exception ex)
            {
                Log.Logs.GravaLogException(0, ex.Message + " Caminho : " + ex.StackTrace);
            }
        }

        public void InicializarListaInner()
        {
            listInner = new List<AbstractInner>();
        }
        #endregion

        /// <summary>
        /// Creates the terminal and adds it to listInner at once, under the lock of
        /// dispositivosParaAdicionar.
        /// </summary>
        public void AdicionarInner(DispositivoGerenciador dispositivo)
        {
            try
            {
                lock (dispositivosParaAdicionar)
                {
                    CriarInners(dispositivo);
                }
            }
            catch (Exception ex)
            {
                DriverAcessoService.LOG.Log.GetInstance().GravaLogException(dispositivo.DeveciId,  ex.Message + " Caminho " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Queues a device for AtualizaInner. Each call pushes back tempoAtualizar, so a burst of
        /// calls is applied together once 2 s pass without a new one.
        /// </summary>
        public void AdicionarAtualizarInner(DispositivoGerenciador dispositivo)
        {
            try
            {
                lock (dispositivosParaAtualizar)
                {
                    tempoAtualizar = DateTime.Now;
                    dispositivosParaAtualizar.Add(dispositivo);
                }
            }
            catch (Exception ex)
            {
                Log.Logs.GravaLogException(0, ex.Message + " Caminho : " + ex.StackTrace);
            }

        }

        /// <summary>
        /// Queues the terminal's Numero. The loop's next RemoverInners drops it from listInner once
        /// 1.5 s have passed since the last update request.
        /// </summary>
        public void RemoverInner(AbstractInner inner)
        {
            try
            {
                lock (innersParaRemover)
                {
                    innersParaRemover.Add(inner.Numero);
                }
            }
            catch (Exception ex)
            {
                Log.Logs.GravaLogException(0, ex.Message + " Caminho : " + ex.StackTrace);
            }
        }
        /// <summary>
        /// Rebuilds a terminal from fresh device data while keeping its runtime data. The current
        /// access, authorizing dependant and online and offline ticket lists move to the new
        /// object. Its states restart at SolicitaDataHora, with SolicitarFirmware queued after it.
        /// A device not yet in the list is simply created.
        /// </summary>
        private void AtualizaInner(DispositivoGerenciador dispositivo)
        {
            try
            {
                lock (this)
                {
                    // The terminal is found by device id and removed by Numero.
                    var inner = listInner.Find(a => a.Dispositivo == dispositivo.DeveciId);
                    if (inner != null)
                    {
                        var acesso = inner.AcessoAtual;
                        var dependenteAutorizador = inner.DependenteAutorizador;
                        var bilhetes = inner.Bilhetes;
                        var bilhetesOff = inner.BilhetesOff;

                        this.RemoverIdependenteDoTipo(inner.Numero);
                        CriarInners(dispositivo);

                        inner = listInner.Find(a => a.Dispositivo == dispositivo.DeveciId);
                        if (inner != null)
                        {
                            inner.EstadoAtual = SolicitaDataHora.getInstance();
                            inner.ProximoEstado = SolicitaDataHora.getInstance();
                            inner.EstadoSubsequente = SolicitarFirmware.getInstance();
                            inner.EstadoSubsequentePingOnLine = SolicitaDataHora.getInstance();
                            inner.AcessoAtual = acesso;
                            inner.Bilhetes = bilhetes;
                            inner.BilhetesOff = bilhetesOff;
                            inner.DependenteAutorizador = dependenteAutorizador;
                        }
                        else
                        {
                            CriarInners(dispositivo);
                            Console.WriteLine("Inner Nulo");
                        }
                    }
                    else
                    {
                        CriarInners(dispositivo);
                    }
                }
            }
            catch (Exception ex)
            {
                DriverAcessoService.LOG.Log.GetInstance().GravaLogException(dispositivo.CodigoGerenciador, ex.Message);
            }
        }


        /// <summary>
        /// Removes terminals whose Numero equals the given number.
        /// </summary>
        private void RemoverIdependenteDoTipo(int numero)
        {
            try
            {
                for (var i = 0; i < listInner.Count; i++)
                {
                    if (listInner[i].Numero == numero)
                    {
                        listInner.Remove(listInner[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                DriverAcessoService.LOG.Log.Logs.GravaLogException(0, ex.Message + " Caminho : " + ex.StackTrace);
            }

        }

        /// <summary>
        /// Picks the terminal class from the device's Tipo_Equipamento property, matched
        /// case-insensitively. A missing property or 1 gives Coletor, 2 gives Catraca, 3 gives
        /// Torniquete, and any other number gives ColetorUrna. A value that Convert.ToInt32 cannot
        /// convert throws, and the device is logged and not added.
        /// </summary>
        private void CriarInners(DispositivoGerenciador dispositivo)
        {
            try
            {
                var value = (dispositivo.PropriedadesExtensiveis.Find(
                    a =>
                        a.Identificacao.ToLower() ==
                            IdentificacaoPropriedades.Tipo_Equipamento.ToString().ToLower()));

                if (value == null || Convert.ToInt32(value.Valor) == 1)
                {
                    listInner.Add(new Coletor().CarregarColetor(dispositivo));
                }
                else
                {
                    if (Convert.ToInt32(value.Valor) == 2)
                    {
                        listInner.Add(new Catraca().CarregarCatraca(dispositivo));
                    }
                    else if (Convert.ToInt32(value.Valor) == 3)
                    {
                        listInner.Add(new Torniquete().CarregarTorniquete(dispositivo));
                    }
                    else
                    {
                         listInner.Add(new ColetorUrna().CarregarColetor(dispositivo));
                    }
                }
            }
            catch (Exception ex)
            {
                DriverAcessoService.LOG.Log.GetInstance().GravaLogException(dispositivo.CodigoGerenciador, ex.Message);
            }
        }




        /// <summary>
        /// Applies queued removals only when more than 1.5 s have passed since the last update
        /// request; otherwise they stay queued for a later pass.
        /// </summary>
        private void RemoverInners()
        {
            lock (innersParaRemover)
            {
                if (Math.Abs(DateTime.Now.Subtract(tempoAtualizar).TotalMilliseconds) > 1500)
                {
                    for (var i = 0; i < innersParaRemover.Count; i++)
                    {
                        RemoverIdependenteDoTipo(innersParaRemover[i]);
                    }
                    innersParaRemover.Clear();
                }
            }
        }
        
        /// <summary>
        /// Applies queued updates once 2 s have passed since the last AdicionarAtualizarInner call.
        /// It holds the queue's lock for the whole batch, so new requests wait until the batch
        /// ends.
        /// </summary>
        private void AtualizarDispositivos()
        {
            try
            {
                lock (dispositivosParaAtualizar)
                {
                    if (Math.Abs(DateTime.Now.Subtract(tempoAtualizar).TotalMilliseconds) > 2000)
                    {
                        for (var i = 0; i < dispositivosParaAtualizar.Count; i++)
                        {
                            AtualizaInner(dispositivosParaAtualizar[i]);
                        }
                        dispositivosParaAtualizar.Clear();
                    }
                }
            }
            catch (Exception ex)
            {
                DriverAcessoService.LOG.Log.GetInstance().GravaLogException(0, ex.Message);
            }

        }

       private void AdicionarDispositivos()
        {
            lock (dispositivosParaAdicionar)
            {
                for (var i = 0; i < dispositivosParaAdicionar.Count; i++)
                {
                    CriarInners(dispositivosParaAdicionar[i]);
                }
                dispositivosParaAdicionar.Clear();
            }
        }
    }

}
