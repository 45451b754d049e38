namespace DriverAcessoBrimeno.DAO.Entidade
{
   public class ConfiguracaoBase
    {
       /// <summary>
       /// The template and list modes are separate enums: the monitor stores each combo's index, and
       /// the list combo has a fourth item (Nenhum).
       /// </summary>
       public enum ModeloEnvioTemplate { Automatico = 0, Faixa = 1, Hora = 2 };
       public enum enumModeloEnvioLista { Nenhum = 0, Automatico = 1, AutomaticoRestrito = 2, Programado = 3 };
      private string versao;

      public string Versao
      {
          get { return versao; }
          set { versao = value; }
      }
      private ModeloEnvioTemplate modelo;

      public ModeloEnvioTemplate Modelo
      {
          get { return modelo; }
          set { modelo = value; }
      }
      /// <summary>
      /// Kept as int rather than enumModeloEnvioLista, so values outside 0 to 3 are stored
      /// unchecked.
      /// </summary>
      public int ModeloEnvioLista { get; set; }
      private int tempoEnvioAutomatico;

      public int TempoEnvioAutomatico
      {
          get { return tempoEnvioAutomatico; }
          set { tempoEnvioAutomatico = value; }
      }
    }
}
