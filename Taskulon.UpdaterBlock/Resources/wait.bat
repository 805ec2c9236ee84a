@echo off
rem Waits until Taskulon5000 (the process id given) has exited, then finishes the update.
RalneTor.WaitForExit.exe %1
call copy_files.bat
call cleanup.bat
