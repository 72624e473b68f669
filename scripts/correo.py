#!/usr/bin/env python3
"""Servidor SMTP mínimo del sitio en pruebas (el ServidorSmtp de Web.config): guarda cada correo
recibido como un fichero .eml en una carpeta. Uso: correo.py PUERTO CARPETA (lo arranca sitio.sh)."""
import os
import socketserver
import sys
import time
import uuid


class Sesion(socketserver.StreamRequestHandler):
    def responder(self, texto):
        self.wfile.write((texto + "\r\n").encode())

    def handle(self):
        self.responder("220 grsalas-correo")
        for linea in self.rfile:
            orden = linea.decode("latin-1").strip().upper()
            if orden.startswith("DATA"):
                self.responder("354 termine con <CRLF>.<CRLF>")
                datos = []
                for dato in self.rfile:
                    if dato.rstrip(b"\r\n") == b".":
                        break
                    datos.append(dato[1:] if dato.startswith(b"..") else dato)
                nombre = os.path.join(sys.argv[2], "%d-%s.eml" % (time.time() * 1000, uuid.uuid4().hex))
                with open(nombre + ".tmp", "wb") as fichero:
                    fichero.writelines(datos)
                os.rename(nombre + ".tmp", nombre)
                self.responder("250 guardado")
            elif orden.startswith("QUIT"):
                self.responder("221 adios")
                return
            else:
                self.responder("250 grsalas-correo" if orden.startswith(("EHLO", "HELO")) else "250 ok")


socketserver.ThreadingTCPServer.allow_reuse_address = True
socketserver.ThreadingTCPServer(("127.0.0.1", int(sys.argv[1])), Sesion).serve_forever()
