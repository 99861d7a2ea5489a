#!/usr/bin/env python3
"""Stands in for the update server that Sett.CheckForUpdates and Run.Page of PELRIMEX programs ask.

Lays out, in a new temporary folder, update/<product, spaces as _>/ the way the check reads it:
version.txt, whose first line is the version and whose next lines name the modules; the modules
<product>.exe.dat and PELRIMEX.dll.dat, copied from the build folder when one is given; paused.txt
only with --paused. Then serves that folder with http.server on 127.0.0.1 and the port given (0: a
free one), until stopped. The first line it prints ends with the server's address.
"""
import argparse, functools, glob, http.server, os, shutil, tempfile

parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
parser.add_argument("port", type=int)
parser.add_argument("version")
parser.add_argument("product")
parser.add_argument("build_folder", nargs="?")
parser.add_argument("--paused", metavar="MESSAGE", help="serve paused.txt with this message")
args = parser.parse_args()

with tempfile.TemporaryDirectory(prefix="update-server-") as root:
    folder = os.path.join(root, "update", args.product.replace(" ", "_"))
    os.makedirs(folder)
    modules = []
    if args.build_folder:
        exe = os.path.join(args.build_folder, args.product + ".exe")
        if not os.path.isfile(exe):  # a program whose file is not named after its product
            exe, = glob.glob(os.path.join(args.build_folder, "*.exe"))
        for module, source in ((args.product + ".exe.dat", exe),
                               ("PELRIMEX.dll.dat", os.path.join(args.build_folder, "PELRIMEX.dll"))):
            shutil.copyfile(source, os.path.join(folder, module))
            modules.append(module)
    with open(os.path.join(folder, "version.txt"), "w") as f:
        f.write("\n".join([args.version] + modules) + "\n")
    if args.paused:
        with open(os.path.join(folder, "paused.txt"), "w") as f:
            f.write(args.paused + "\n")

    handler = functools.partial(http.server.SimpleHTTPRequestHandler, directory=root)
    with http.server.ThreadingHTTPServer(("127.0.0.1", args.port), handler) as server:
        print(f"Serving {root} at http://127.0.0.1:{server.server_port}/", flush=True)
        try:
            server.serve_forever()
        except KeyboardInterrupt:
            pass
