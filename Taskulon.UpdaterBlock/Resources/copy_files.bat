@echo off
rem Unzips the downloaded files in temp\ over this folder and starts Taskulon5000 again:
rem the updater adds that line below.
