# Stand-in for the product's FTP server: Debian's pyftpdlib (python3-pyftpdlib) serving one
# folder on 127.0.0.1. Its authorizer lets in whatever login the program sends.
# Usage: /usr/bin/python3 stubs/ftpserver.py <folder> <port>
import sys

from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer


class AnyLoginAuthorizer(DummyAuthorizer):
    def __init__(self, folder):
        DummyAuthorizer.__init__(self)
        self.folder = folder

    def validate_authentication(self, username, password, handler):
        pass

    def get_home_dir(self, username):
        return self.folder

    def has_user(self, username):
        return True

    def has_perm(self, username, perm, path=None):
        return True

    def get_perms(self, username):
        return "elradfmwMT"

    def get_msg_login(self, username):
        return "Welcome."

    def get_msg_quit(self, username):
        return "Goodbye."


handler = FTPHandler
handler.authorizer = AnyLoginAuthorizer(sys.argv[1])
FTPServer(("127.0.0.1", int(sys.argv[2])), handler).serve_forever()
