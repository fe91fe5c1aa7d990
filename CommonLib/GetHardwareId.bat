@echo off
rem The id of this machine (PermanentHardwareId), which binds the expire file to it: its board UUID.
powershell -NoProfile -Command "(Get-CimInstance Win32_ComputerSystemProduct).UUID"
