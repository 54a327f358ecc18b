fx_version 'cerulean'
game 'gta5'

server_script 'bin/Release/netstandard2.0/server.net.dll'
