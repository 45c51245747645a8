#!/bin/sh
# Stand-in for the maker's setup web server (the default of ALRITRA_SETUP_URL in src/WebFiles.cs).
# Serves folder DIR (SetupFilesVFR.xml and the files it lists, made by whoever runs it) on 127.0.0.1:PORT (default 8000).
# Usage: serve.sh DIR [PORT]; then start the program with ALRITRA_SETUP_URL=http://127.0.0.1:PORT/
exec python3 -m http.server --bind 127.0.0.1 "${2:-8000}" --directory "$1"
