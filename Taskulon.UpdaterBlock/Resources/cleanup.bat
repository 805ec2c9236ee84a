@echo off
rem Removes what the update left behind.
if exist temp rmdir /S /Q temp
if exist wait.bat del wait.bat
if exist copy_files.bat del copy_files.bat
del cleanup.bat
