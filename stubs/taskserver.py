#!/usr/bin/env python3
"""Stand-in for the Taskulon task server (TaskNetworking plugin), on Debian's pyftpdlib.

It is an FTP server with a queue of waiting tasks per user, kept as <user>.json in the queue
folder. The client's own commands:
  CTKS        -> "250 <number of tasks waiting for the logged-in user>"
  RETR GTKS   -> the waiting tasks as <Tasks><Task>USER ID DATE TITLE DESC DUEBY ESTHOURS
                 PRIORITY COMPLETE</Task></Tasks>, USER naming the sender; 550 when none wait
  STOR STKS   -> a report <Tasks><Task><ID/><DOWNLOADED>True</DOWNLOADED></Task></Tasks>:
                 those tasks leave the user's queue
  STOR PTKS   -> tasks in the GTKS layout, USER naming the receiver: each is queued for that
                 user, with the sender as USER
Usage: taskserver.py --port 21301 --dir QUEUEDIR --user alice:secret --user bob:secret
"""
import argparse
import json
import os
import xml.etree.ElementTree as ET

from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer

FIELDS = ["ID", "DATE", "TITLE", "DESC", "DUEBY", "ESTHOURS", "PRIORITY", "COMPLETE"]


class TaskHandler(FTPHandler):
    queue_dir = "."
    proto_cmds = FTPHandler.proto_cmds.copy()
    proto_cmds["CTKS"] = dict(perm=None, auth=True, arg=False, help="Syntax: CTKS (count waiting tasks).")

    def queue_file(self, user):
        return os.path.join(self.queue_dir, user + ".json")

    def load(self, user):
        try:
            with open(self.queue_file(user)) as f:
                return json.load(f)
        except FileNotFoundError:
            return []

    def save(self, user, tasks):
        with open(self.queue_file(user), "w") as f:
            json.dump(tasks, f)

    def ftp_CTKS(self, line):
        self.respond("250 %d" % len(self.load(self.username)))

    def ftp_RETR(self, file):
        if os.path.basename(file) != "GTKS":
            return FTPHandler.ftp_RETR(self, file)
        tasks = self.load(self.username)
        if not tasks:
            self.respond("550 No tasks are waiting.")
            return
        root = ET.Element("Tasks")
        for task in tasks:
            node = ET.SubElement(root, "Task")
            ET.SubElement(node, "USER").text = task["USER"]
            for name in FIELDS:
                ET.SubElement(node, name).text = task.get(name, "")
        ET.ElementTree(root).write(file, encoding="utf-8", xml_declaration=True)
        return FTPHandler.ftp_RETR(self, file)

    def on_file_received(self, file):
        name = os.path.basename(file)
        if name not in ("STKS", "PTKS"):
            return
        try:
            tasks = ET.parse(file).getroot().findall("Task")
        finally:
            os.remove(file)
        if name == "STKS":
            done = {t.findtext("ID") for t in tasks if (t.findtext("DOWNLOADED") or "").lower() == "true"}
            self.save(self.username, [t for t in self.load(self.username) if t["ID"] not in done])
        else:
            for t in tasks:
                receiver = t.findtext("USER") or ""
                if not os.path.exists(os.path.join(self.queue_dir, receiver + ".home")):
                    continue
                task = {n: t.findtext(n) or "" for n in FIELDS}
                task["USER"] = self.username
                queue = self.load(receiver)
                queue.append(task)
                self.save(receiver, queue)


def main():
    parser = argparse.ArgumentParser(description="Taskulon task server stand-in")
    parser.add_argument("--host", default="127.0.0.1")
    parser.add_argument("--port", type=int, default=21301)
    parser.add_argument("--dir", required=True, help="folder of the queues")
    parser.add_argument("--user", action="append", required=True, help="name:password")
    args = parser.parse_args()

    os.makedirs(args.dir, exist_ok=True)
    authorizer = DummyAuthorizer()
    for entry in args.user:
        name, password = entry.split(":", 1)
        home = os.path.join(args.dir, name + ".home")
        os.makedirs(home, exist_ok=True)
        authorizer.add_user(name, password, home, perm="elrw")
    TaskHandler.authorizer = authorizer
    TaskHandler.queue_dir = args.dir
    FTPServer((args.host, args.port), TaskHandler).serve_forever()


if __name__ == "__main__":
    main()
