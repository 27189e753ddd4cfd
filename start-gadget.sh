#!/usr/bin/env bash
# Builds and starts the gadget under Mono with the stand-ins of stubs/: the Bluetooth LE devices
# come from BLE_DEVICES_FILE (the sample file unless set), and Mono's registry gets the Run key
# that every Windows profile has.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build BatteryGadget/BatteryGadget.csproj -nologo -v q
mkdir -p "$HOME/.mono/registry/CurrentUser/software/microsoft/windows/currentversion/run"
export BLE_DEVICES_FILE="${BLE_DEVICES_FILE:-$PWD/stubs/WindowsRuntime/devices.sample.json}"
exec mono BatteryGadget/bin/Debug/net48/BatteryGadget.exe
