// The module PrintJSClientService imports; its PrintFile calls nothing in it yet, so it exports nothing.
