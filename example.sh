#!/usr/bin/env bash
# Starts the same services as test.sh, loads the databases, then runs the example.
set -euo pipefail
cd "$(dirname "$0")"
bash test.sh services
export MONO_IOMAP=all
export MONO_MESSAGING_PROVIDER=Mono.Messaging.RabbitMQ.RabbitMQMessagingProvider,Mono.Messaging.RabbitMQ
dotnet build example -nologo -v q
mono example/bin/Debug/net48/AdminBL.Example.exe
