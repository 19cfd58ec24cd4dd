#!/usr/bin/env python3
"""Stand-in for the FTP host the cards are uploaded to, on Debian's python3-pyftpdlib.

Listens on 127.0.0.1 port 21 with explicit TLS (AUTH TLS) required on the control and data
connections, for one user and password whose home is the given folder.
"""
import argparse
import os

from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import TLS_FTPHandler
from pyftpdlib.servers import FTPServer


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--user", required=True)
    parser.add_argument("--password", required=True)
    parser.add_argument("--folder", required=True)
    parser.add_argument("--cert", required=True)
    parser.add_argument("--key", required=True)
    parser.add_argument("--port", type=int, default=21)
    args = parser.parse_args()
    os.makedirs(args.folder, exist_ok=True)

    authorizer = DummyAuthorizer()
    authorizer.add_user(args.user, args.password, args.folder, perm="elradfmw")
    handler = TLS_FTPHandler
    handler.certfile = args.cert
    handler.keyfile = args.key
    handler.authorizer = authorizer
    handler.tls_control_required = True
    handler.tls_data_required = True
    server = FTPServer(("127.0.0.1", args.port), handler)
    print(f"FTPS stand-in on 127.0.0.1:{args.port} for {args.user}, files in {args.folder}", flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
