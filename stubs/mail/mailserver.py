#!/usr/bin/env python3
"""STAND-IN for the mail servers PelneTra sends through (smtp.sendgrid.net in Server,
smtp.gmail.com in CMailTo): a small SMTP server on 127.0.0.1:587 with STARTTLS (TLS 1.0 and up,
as Mono's SmtpClient offers only TLS 1.0) and AUTH LOGIN/PLAIN accepting any credentials.
Each message is saved as <n>.eml in the folder given, and each attachment beside it as
<n>-<file name>. Start it with stubs/mail/start.sh.
"""
import argparse
import email
import email.policy
import os
import socketserver
import ssl


class Handler(socketserver.StreamRequestHandler):
    def reply(self, text):
        self.wfile.write((text + "\r\n").encode("ascii"))
        self.wfile.flush()

    def handle(self):
        self.reply("220 mail stand-in ready")
        sender, recipients = None, []
        while True:
            line = self.rfile.readline()
            if not line:
                return
            command = line.decode("ascii", "replace").strip()
            verb = command.split(" ")[0].upper()
            if verb in ("EHLO", "HELO"):
                extensions = ["AUTH LOGIN PLAIN"] if isinstance(self.connection, ssl.SSLSocket) else ["STARTTLS"]
                lines = ["mail stand-in"] + extensions
                for i, text in enumerate(lines):
                    self.reply("250" + ("-" if i < len(lines) - 1 else " ") + text)
            elif verb == "STARTTLS":
                self.reply("220 go ahead")
                self.connection = self.server.tls.wrap_socket(self.connection, server_side=True)
                self.rfile = self.connection.makefile("rb")
                self.wfile = self.connection.makefile("wb")
            elif verb == "AUTH":
                parts = command.split(" ")
                if parts[1].upper() == "LOGIN":
                    self.reply("334 VXNlcm5hbWU6")
                    self.rfile.readline()
                    self.reply("334 UGFzc3dvcmQ6")
                    self.rfile.readline()
                elif len(parts) < 3:
                    self.reply("334 ")
                    self.rfile.readline()
                self.reply("235 accepted")
            elif verb == "MAIL":
                sender, recipients = command[10:].strip(), []
                self.reply("250 ok")
            elif verb == "RCPT":
                recipients.append(command[8:].strip())
                self.reply("250 ok")
            elif verb == "DATA":
                self.reply("354 end with .")
                data = bytearray()
                while True:
                    line = self.rfile.readline()
                    if not line or line in (b".\r\n", b".\n"):
                        break
                    data.extend(line[1:] if line.startswith(b"..") else line)
                self.server.save(bytes(data))
                self.reply("250 saved")
            elif verb == "QUIT":
                self.reply("221 bye")
                return
            elif verb in ("RSET", "NOOP"):
                self.reply("250 ok")
            else:
                self.reply("502 not here")


class MailServer(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True

    def __init__(self, address, folder, certificate, key):
        super().__init__(address, Handler)
        self.folder = folder
        self.tls = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
        self.tls.minimum_version = ssl.TLSVersion.TLSv1
        self.tls.set_ciphers("DEFAULT:@SECLEVEL=0")
        self.tls.load_cert_chain(certificate, key)

    def save(self, data):
        os.makedirs(self.folder, exist_ok=True)
        number = len([name for name in os.listdir(self.folder) if name.endswith(".eml")]) + 1
        with open(os.path.join(self.folder, "%d.eml" % number), "wb") as eml:
            eml.write(data)
        message = email.message_from_bytes(data, policy=email.policy.default)
        for part in message.iter_attachments():
            name = os.path.basename(part.get_filename() or "attachment")
            with open(os.path.join(self.folder, "%d-%s" % (number, name)), "wb") as out:
                out.write(part.get_payload(decode=True))
        print("saved message %d to %s" % (number, message["To"]), flush=True)


def main():
    parser = argparse.ArgumentParser(description="SMTP stand-in")
    here = os.path.dirname(os.path.abspath(__file__))
    parser.add_argument("--folder", default="/tmp/pelnetra-mail")
    parser.add_argument("--port", type=int, default=587)
    parser.add_argument("--cert", default=os.path.join(here, "cert.crt"))
    parser.add_argument("--key", default=os.path.join(here, "cert.key"))
    args = parser.parse_args()
    server = MailServer(("127.0.0.1", args.port), args.folder, args.cert, args.key)
    print("mail stand-in on 127.0.0.1:%d, saving to %s" % (args.port, args.folder), flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
