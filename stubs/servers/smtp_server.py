#!/usr/bin/env python3
"""Stand-in for a sender's SMTP server, on Debian's python3-aiosmtpd.

Listens on 127.0.0.1 at the given port, offers AUTH PLAIN and LOGIN without TLS, accepts only the
given address and password, and writes each message it accepts as an .eml file into the folder.
"""
import argparse
import os
import threading
import time

from aiosmtpd.controller import Controller
from aiosmtpd.smtp import AuthResult, LoginPassword


class OneLogin:
    def __init__(self, user, password):
        self.user = user.encode()
        self.password = password.encode()

    def __call__(self, server, session, envelope, mechanism, auth_data):
        accepted = (isinstance(auth_data, LoginPassword)
                    and auth_data.login == self.user and auth_data.password == self.password)
        return AuthResult(success=accepted, handled=False)


class SaveToFolder:
    def __init__(self, folder):
        self.folder = folder

    async def handle_DATA(self, server, session, envelope):
        path = os.path.join(self.folder, f"{time.time_ns()}.eml")
        with open(path, "wb") as message:
            message.write(envelope.original_content)
        return "250 Message accepted for delivery"


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, required=True)
    parser.add_argument("--user", required=True)
    parser.add_argument("--password", required=True)
    parser.add_argument("--folder", required=True)
    args = parser.parse_args()
    os.makedirs(args.folder, exist_ok=True)
    controller = Controller(SaveToFolder(args.folder), hostname="127.0.0.1", port=args.port,
                            authenticator=OneLogin(args.user, args.password),
                            auth_required=True, auth_require_tls=False)
    controller.start()
    print(f"SMTP stand-in on 127.0.0.1:{args.port} for {args.user}, mail in {args.folder}", flush=True)
    threading.Event().wait()


if __name__ == "__main__":
    main()
