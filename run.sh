#!/usr/bin/env bash
# Driver Acesso on Linux under Mono: build, tests, the database and the start of each program.
#   bash run.sh build        builds the solution
#   bash run.sh test         builds and runs every test (needs the database: bash run.sh banco)
#   bash run.sh banco        starts MariaDB (lower_case_table_names=1) and its user for the driver
#   bash run.sh configurar   writes the settings that point the driver at this machine (MariaDB, stand-ins)
#   bash run.sh servico      the service under mono-service, in the foreground (kill PID stops it: OnStop)
#   bash run.sh monitor      the monitoring window     (xvfb-run when no DISPLAY is set)
#   bash run.sh conexao      the database connection window (idem)
#   bash run.sh instalador [x]  the service installer (any argument: uninstall only)
#   bash run.sh servidor [args] the central server stand-in (stubs/ServidorAcesso; `help` lists its commands)
#   bash run.sh inner [args]    the terminal stand-in (stubs/InnerSimulador), e.g. 127.0.0.2 127.0.0.3
set -euo pipefail
raiz=$(cd "$(dirname "$0")" && pwd)
cd "$raiz"
export MONO_IOMAP=all
# MariaDB account the driver's settings point at (this machine only).
BANCO_USUARIO=${BANCO_USUARIO:-driveracesso}
BANCO_SENHA=${BANCO_SENHA:-driveracesso}

# A program that needs a display runs under Xvfb when none is set.
janela() { if [ -n "${DISPLAY:-}" ]; then "$@"; else xvfb-run -a "$@"; fi; }

case "${1:-}" in
  build)
    dotnet build DriverAcesso.sln -nologo -v q -clp:ErrorsOnly ;;
  test)
    bash "$0" build
    # The tests keep their settings in a registry of their own, not in the machine's.
    export MONO_REGISTRY_PATH="$raiz/tests/bin/registro"
    # The screens' tests need a display: Xvfb when none is set.
    janela mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe \
      tests/bin/Debug/DriverAcesso.Tests.dll -parallel none -noshadow ;;
  banco)
    conf=/etc/mysql/mariadb.conf.d/99-driveracesso.cnf
    [ -f "$conf" ] || printf '[mysqld]\nlower_case_table_names=1\n' > "$conf"
    if ! mysqladmin ping --silent 2>/dev/null; then
      (service mariadb start || service mysql start) >/dev/null
    elif [ "$(mysql -uroot -N -e 'SELECT @@lower_case_table_names')" != 1 ]; then
      # Started before the setting was written (e.g. by the package's install): restart it.
      (service mariadb restart || service mysql restart) >/dev/null
    fi
    mysql -uroot -e "CREATE USER IF NOT EXISTS '$BANCO_USUARIO'@'localhost' IDENTIFIED BY '$BANCO_SENHA';
      CREATE USER IF NOT EXISTS '$BANCO_USUARIO'@'127.0.0.1' IDENTIFIED BY '$BANCO_SENHA';
      GRANT ALL PRIVILEGES ON *.* TO '$BANCO_USUARIO'@'localhost';
      GRANT ALL PRIVILEGES ON *.* TO '$BANCO_USUARIO'@'127.0.0.1'; FLUSH PRIVILEGES;" ;;
  configurar)
    # What the connection window and the monitor's settings tab write (the latter is greyed out under
    # Mono), through the data layer's own Registro.Gravar: MariaDB here, the server stand-in on
    # 127.0.0.1:61000, driver 123, any existing file as the login certificate, Inner port 3570.
    mkdir -p bin && cert="$raiz/bin/certificado.cer" && { [ -f "$cert" ] || echo certificado > "$cert"; }
    csharp -r:"$raiz/DriverAcessoBrimenoDAODA/bin/Debug/DriverAcessoBrimeno.DAO.dll" -e "
      var r = DriverAcessoBrimeno.DAO.Entidade.Registro.getInstance(); r.CaminhoBanco = \"\"; r.TipoBanco = 3;
      r.ServidorBanco = \"127.0.0.1\"; r.Banco = \"DriverAcesso\"; r.Usuario = \"$BANCO_USUARIO\"; r.Senha = \"$BANCO_SENHA\";
      r.portaBanco = \"3306\"; r.ServidorSenior = \"127.0.0.1\"; r.PortaSenior = \"61000\"; r.Driver = \"123\";
      r.CaminhoCertificado = \"$cert\"; r.PortaInner = \"3570\"; print(r.Gravar() ? \"configurado\" : \"falhou\");" ;;
  servico)
    # Senior.TestarServidorSenior calls Application.DoEvents, which needs a display under Mono.
    cd DriverAcessoServiceAcesso/Servico/bin/Debug
    janela mono-service --no-daemon -l:/tmp/DriverAcessoService.lock -d:"$PWD" "$PWD/DriverAcessoService.exe" ;;
  monitor)
    cd DriverAcessoMonitoramentoUI/bin/Debug && janela mono DriverAcessoMonitoramento.exe ;;
  conexao)
    cd DriverAcessoConexao/bin/Debug && janela mono DriverAcessoConexao.exe ;;
  instalador)
    # It works on the DriverAcessoService.exe beside it, so it runs from the service's folder.
    shift; d=DriverAcessoServiceAcesso/Servico/bin/Debug
    cp InstaladorServico/bin/Debug/InstaladorServico.exe "$d/" && cd "$d" && mono InstaladorServico.exe "$@" ;;
  inner)
    shift; exec mono stubs/InnerSimulador/bin/Debug/InnerSimulador.exe "$@" ;;
  servidor)
    shift; cd stubs/ServidorAcesso/bin/Debug && exec mono ServidorAcesso.exe "$@" ;;
  *)
    sed -n '2,12p' "$0"; exit 2 ;;
esac
