#!/usr/bin/env bash
# ./run.sh build            builds the library, the stand-ins, the example and the tests
# ./run.sh test             builds, starts PostgreSQL and the platform stand-in, runs the tests
# ./run.sh start ARGS...    builds, starts PostgreSQL and the platform stand-in, runs the example
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
PGBIN=/usr/lib/postgresql/15/bin
PGPORT=18543
PGDATA=/tmp/checkupinterface-pg
PLATFORM_PORT=18620

build() {
    dotnet build -nologo -v q CheckUpInterFace.slnx >/tmp/checkupinterface-build.log 2>&1 || { cat /tmp/checkupinterface-build.log; exit 1; }
}

sql() { psql -q -h 127.0.0.1 -p $PGPORT -U postgres -v ON_ERROR_STOP=1 "$@"; }

# PostgreSQL of the project's own, with the examination database (peis) and the HIS's (his);
# "fresh" loads both anew.
start_db() {
    if ! $PGBIN/pg_isready -q -h 127.0.0.1 -p $PGPORT; then
        if [ ! -f $PGDATA/PG_VERSION ]; then
            mkdir -p $PGDATA && chown postgres $PGDATA
            su postgres -c "$PGBIN/initdb -D $PGDATA -A trust -U postgres -E UTF8 --locale=C" >/dev/null
        fi
        su postgres -c "$PGBIN/pg_ctl -D $PGDATA -o '-p $PGPORT -k /tmp -c listen_addresses=127.0.0.1' -l $PGDATA/server.log -w start" >/dev/null
    fi
    for db in peis his; do
        file=db/peis.sql; [ $db = his ] && file=stubs/his.sql
        [ "${1:-}" = fresh ] && sql -d postgres -c "drop database if exists $db" 2>/dev/null
        if [ -z "$(sql -d postgres -tAc "select 1 from pg_database where datname = '$db'")" ]; then
            sql -d postgres -c "create database $db" && sql -d $db -f $file
        fi
    done
}

# The hospital's systems: patient API, SOAP services and HL7 route on 127.0.0.1; "fresh" restarts
# the one this script started, so that it holds nothing yet.
start_platform() {
    pidfile=/tmp/checkupinterface-platform.pid
    if [ "${1:-}" = fresh ] && [ -f $pidfile ] && grep -qs HisPlatform "/proc/$(cat $pidfile)/cmdline" \
        && kill "$(cat $pidfile)"; then
        while (echo >/dev/tcp/127.0.0.1/$PLATFORM_PORT) 2>/dev/null; do sleep 0.2; done
    fi
    if ! (echo >/dev/tcp/127.0.0.1/$PLATFORM_PORT) 2>/dev/null; then
        nohup mono stubs/HisPlatform/bin/Debug/net48/HisPlatform.exe $PLATFORM_PORT >>/tmp/checkupinterface-platform.log 2>&1 &
        echo $! >$pidfile
        for _ in $(seq 50); do (echo >/dev/tcp/127.0.0.1/$PLATFORM_PORT) 2>/dev/null && return; sleep 0.2; done
        echo "platform stand-in did not start"; exit 1
    fi
}

case "${1:-}" in
    build) build ;;
    test)
        build; start_db fresh; start_platform fresh
        dir=tests/bin/Debug/net48
        runner=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')/xunit.runner.console/2.9.3/tools/net48
        cp -r "$runner"/* $dir/
        cd $dir && xvfb-run -a mono xunit.console.exe CheckUpInterFace.Tests.dll -parallel none ;;
    start)
        shift; build; start_db; start_platform
        # message boxes go to $DISPLAY when there is one, else to a display of their own
        if [ -n "${DISPLAY:-}" ]; then mono example/bin/Debug/net48/Example.exe "$@"
        else xvfb-run -a mono example/bin/Debug/net48/Example.exe "$@"; fi ;;
    *) sed -n 2,4p "$0"; exit 2 ;;
esac
